using System;

namespace Lanlavik
{
    /// <summary>
    /// How two dates are compared.
    /// </summary>
    public enum DateComparisonType
    {
        /// <summary>The whole date and time.</summary>
        Date = 0,

        /// <summary>The day only, the time of day left aside.</summary>
        UptoDay = 1,
    }

    public static class DateHelper
    {
        private static DateTime Reduce(DateTime value, DateComparisonType comparison)
        {
            return comparison == DateComparisonType.UptoDay ? value.Date : value;
        }

        /// <summary>
        /// A null date equals no date.
        /// </summary>
        public static bool IsEqualTo(DateTime? value, DateTime other, DateComparisonType comparison)
        {
            return value.HasValue && IsEqualTo(value.Value, other, comparison);
        }

        public static bool IsEqualTo(this DateTime value, DateTime other, DateComparisonType comparison)
        {
            return Reduce(value, comparison) == Reduce(other, comparison);
        }

        public static bool IsLessThan(this DateTime value, DateTime other, DateComparisonType comparison)
        {
            return Reduce(value, comparison) < Reduce(other, comparison);
        }

        public static bool IsLessThanOrEqualTo(this DateTime value, DateTime other, DateComparisonType comparison)
        {
            return Reduce(value, comparison) <= Reduce(other, comparison);
        }

        /// <summary>
        /// The local date given in universal time.
        /// </summary>
        public static DateTime GetGMTDateTime(DateTime value)
        {
            return value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
        }
    }
}
