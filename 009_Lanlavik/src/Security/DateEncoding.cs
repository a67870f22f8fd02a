using System;

namespace Lanlavik.Security
{
    /// <summary>
    /// Keeps a date in a Guid: its ticks, then their complement as check; a Guid that does not hold a date gives
    /// null.
    /// </summary>
    public static class DateEncoding
    {
        public static Guid EncodeDateToGuid(DateTime date)
        {
            byte[] bytes = new byte[16];
            long ticks = date.Ticks;
            BitConverter.GetBytes(ticks).CopyTo(bytes, 0);
            BitConverter.GetBytes(~ticks).CopyTo(bytes, 8);
            return new Guid(bytes);
        }

        public static DateTime? DecodeGuidToDate(Guid value)
        {
            byte[] bytes = value.ToByteArray();
            long ticks = BitConverter.ToInt64(bytes, 0);
            if (BitConverter.ToInt64(bytes, 8) != ~ticks || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return null;
            }

            return new DateTime(ticks);
        }
    }
}
