/*
 * Weekday flags, one bit each from Sunday; Monday plus Friday gives 0x22.
 */
using System;

namespace Lanlavik.Data.Task
{
	[Flags]
	public enum DaysOfWeek : short
	{
		None = 0,
		Sunday = 0x01,
		Monday = 0x02,
		Tuesday = 0x04,
		Wednesday = 0x08,
		Thursday = 0x10,
		Friday = 0x20,
		Saturday = 0x40,
	}
}
