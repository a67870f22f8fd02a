using System;

namespace Limilabs.Mail.Appointments {

    /// <summary>
    /// Specifies the frequency type on which to repeat an appointment.
    /// </summary>
    [Serializable]
    public class Frequency : BasicConstant {
        /// <summary>
        /// Instances are compared through BasicConstant. Parse builds new instances from raw FREQ
        /// text, so unknown values are kept as given.
        /// </summary>
        internal Frequency(string name) : base(name) { }

        /// <summary>
        /// Specifies an event that repeats each second.
        /// </summary>
        public static readonly Frequency Secondly = new Frequency("SECONDLY");

        /// <summary>
        /// Specifies an event that repeats each minute.
        /// </summary>
        public static readonly Frequency Minutely = new Frequency("MINUTELY");

        /// <summary>
        /// Specifies an event that repeats each hour.
        /// </summary>
        public static readonly Frequency Hourly = new Frequency("HOURLY");

        /// <summary>
        /// Specifies an event that repeats each day.
        /// </summary>
        public static readonly Frequency Daily = new Frequency("DAILY");

        /// <summary>
        /// Specifies an event that repeats each week.
        /// </summary>
        public static readonly Frequency Weekly = new Frequency("WEEKLY");

        /// <summary>
        /// Specifies an event that repeats each month.
        /// </summary>
        public static readonly Frequency Monthly = new Frequency("MONTHLY");

        /// <summary>
        /// Specifies an event that repeats each year.
        /// </summary>
        public static readonly Frequency Yearly = new Frequency("YEARLY");
    }
}
