using System;
using System.Collections.Generic;
using System.Linq;
using Limilabs.Mail.PDI;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Appointments {
    /// <summary>
    /// To combine this rule with a start date 29.03.2010, you can compute future event occurrences
    /// from this start date, based on repetition defined by the recurring rule.
    /// </summary>

    /// <remarks>
    /// For example, if you're trying to find all occurrences in 2010 of an event, 
    /// using a rule like the following weekly rule with WKST
    /// FREQ=WEEKLY;INTERVAL=1;WKST=MO;UNTIL=20100202T000000Z;BYDAY=TU,WE,TH
    /// 
    /// In this example, the start date of the event is Monday, January 4, 2010, 
    /// but in this calendar the work week starts on Monday. First, the interval option 
    /// value of every week describes the overall rhythm of the recursion, FREQ=WEEKLY, 
    /// as every one week, not every two or 10 weeks. The workweek starts on Monday with 
    /// WKST=MO, and events occur Tuesday, Wednesday, or Thursday, as specified by the BYDAY=TU,WE,TH. 
    /// The UNTIL value ends the event on January 31. So on which dates do you find an event occurrence? 
    /// Since you know the dates in January, next create a list of dates for February.
    /// Since the weekly interval ends on the weekend (WKST=MO), the first few days of the February list - 
    /// Monday, February 1 (02.01.2010) - are the last days of the workweek from the January list of four Tuesdays, 
    /// four Wednesdays, and three Thursdays. So the one-year recurrence has four occurrences each 
    /// of these dates: January 5, 6, 12, 13, 19, 20, 26, and 27; and February 2, 3, and 4, as shown in the rule. All other occurrences are on workweek days.
    /// </remarks>
    [Serializable]
    public class RecurringRule {
        #region Static

        /// <summary>
        /// Parses the specified s.
        /// </summary>
        /// <param name="header">The header.</param>
        internal static RecurringRule Parse( PdiHeader header ) {
            var recurringRule = new RecurringRule();

            // FREQ is stored as given, including when it is absent or not one of the predefined
            // frequencies.
            recurringRule.Frequency = new Frequency( header.GetValueParameter( "FREQ" ) );

            string interval = header.GetValueParameter( "INTERVAL" );
            if ( interval != null ) {
                // INTERVAL stays at the constructor default of 1 when absent; non-numeric text
                // throws.
                recurringRule.Interval = int.Parse( interval );
            }

            recurringRule.Count = NullableInt.Parse( header.GetValueParameter( "COUNT" ) );

            string until = header.GetValueParameter( "UNTIL" );
            if ( until != null ) {
                // UNTIL may be UTC with a Z suffix, local time, or a bare date; see
                // VDateTime.ParseDateTime.
                recurringRule.Until = VDateTime.ParseDateTime( until );
            }

            recurringRule.BySecond = NullableInt.Parse( header.GetValueParameter( "BYSECOND" ) );
            recurringRule.ByMinute = NullableInt.Parse( header.GetValueParameter( "BYMINUTE" ) );
            recurringRule.ByHour = NullableInt.Parse( header.GetValueParameter( "BYHOUR" ) );
            // BYDAY items go through the single-name constructor, so a prefixed item like "2MO"
            // keeps its digits in Name and Offset stays 0.
            recurringRule.ByDay = header.GetValueParameters( "BYDAY" ).ConvertAll( x => new Weekday( x ) );
            recurringRule.ByMonthDay = header.GetValueParameters( "BYMONTHDAY" ).ConvertAll( x => int.Parse( x ) );
            recurringRule.ByYearDay = header.GetValueParameters( "BYYEARDAY" ).ConvertAll( x => int.Parse( x ) );
            recurringRule.ByWeekNumber = header.GetValueParameters( "BYWEEKNO" ).ConvertAll( x => int.Parse( x ) );
            recurringRule.ByMonths = header.GetValueParameters( "BYMONTH" ).ConvertAll( x => int.Parse( x ) );

            string weekStart = header.GetValueParameter( "WKST" );

            if ( weekStart != null ) {
                // WKST is null when absent; Render then omits it.
                recurringRule.WorkweekStarts = new Weekday( weekStart );
            }

            recurringRule.BySetPos = header.GetValueParameters( "BYSETPOS" ).ConvertAll( x => int.Parse( x ) );

            return recurringRule;
        }
        #endregion

        /// <summary>
        /// The list properties are copied into new lists. Weekday items, Frequency and
        /// WorkweekStarts are shared references.
        /// </summary>
        internal RecurringRule( RecurringRule source ) : this() {
            Frequency = source.Frequency;
            Interval = source.Interval;
            Count = source.Count;
            Until = source.Until;
            BySecond = source.BySecond;
            ByMinute = source.ByMinute;
            ByHour = source.ByHour;
            ByDay.AddRange( source.ByDay );
            ByMonths.AddRange( source.ByMonths );
            ByWeekNumber.AddRange( source.ByWeekNumber );
            ByYearDay.AddRange( source.ByYearDay );
            ByMonthDay.AddRange( source.ByMonthDay );
            BySetPos.AddRange( source.BySetPos );
            WorkweekStarts = source.WorkweekStarts;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecurringRule"/> class.
        /// </summary>
        public RecurringRule() {
            // Interval defaults to 1 and every list starts empty, so Render can test Count without
            // null checks.
            Interval = 1;
            ByDay = new List<Weekday>();
            ByMonths = new List<int>();
            ByWeekNumber = new List<int>();
            ByYearDay = new List<int>();
            ByMonthDay = new List<int>();
            BySetPos = new List<int>();
        }

        /// <summary>
        /// Gets or sets the frequency of repetition.
        /// </summary>
        public Frequency Frequency { get; set; }

        /// <summary>
        /// Gets or sets how often the recurrence repeats.
        /// It must be a positive integer (greater than 0).
        /// The default value is 1.
        /// </summary>
        public int Interval { get; set; }
        /// <summary>
        /// Gets or sets the count.
        /// Number of occurrences at which to range-bound the recurrence.
        /// It must be a positive integer (greater than 0).
        /// The default value is <see langword="null"/>.
        /// </summary>
        public int? Count { get; set; }
        /// <summary>
        /// Gets or sets the until.
        /// End date for recurring.
        /// </summary>
        public DateTime? Until { get; set; }
        /// <summary>
        /// Gets or sets the second.
        /// Specifies a list of seconds within a minute.
        /// Valid values are 0 to 60. 
        /// The default value is <see langword="null"/>.
        /// </summary>
        public int? BySecond { get; set; }
        /// <summary>
        /// Gets or sets the minute.
        /// Specifies a list of minutes within an hour.
        /// Valid values are 0 to 59.
        /// The default value is <see langword="null"/>.
        /// </summary>
        public int? ByMinute { get; set; }
        /// <summary>
        /// Gets or sets the hour.
        /// Specifies a list of hours of the day.
        /// Valid values are 0 to 23.
        /// The default value is <see langword="null"/>.
        /// </summary>
        public int? ByHour { get; set; }
        /// <summary>
        /// Gets or sets a list of days of the week.
        /// </summary>
        public List<Weekday> ByDay { get; set; }
        /// <summary>
        /// A list of months of the year may be applied to yearly recurrences
        /// to specify in which months the rule is to be triggered.
        /// 
        /// Valid values are 1 through 12.
        /// </summary>
        public List<int> ByMonths { get; set; }

        /// <summary>
        /// Gets or sets a list of the ordinal weeks of the year.
        /// Valid values are 1 through 53.
        /// </summary>
        public List<int> ByWeekNumber { get; set; }
        /// <summary>
        /// Gets or sets a list of days of the year. Valid values are 1 through 366 or -366 through -1.
        /// </summary>
        public List<int> ByYearDay { get; set; }

        /// <summary>
        /// Gets or sets the list days within the month to repeat a meeting, specified as a comma-separated list of numbers. 
        /// For example, if today is the seventh day of the month and a meeting repeats monthly on the same day, specify <code>0</code> here. 
        /// If a meeting repeats monthly on the 18th day of the month, specify <code>18</code> here.
        /// </summary>
        /// <value>The by month day.</value>
        public List<int> ByMonthDay { get; set; }
        /// <summary>
        /// Gets or sets the list of days of the recurring item within the frequency that are valid.
        /// For example, if today is the twenty second of the month and a recurring item occurs monthly on the twenty second day, specify <code>22</code>. 
        /// You can also specify a negative number to indicate the number of days from the end of the period to look.
        /// </summary>
        /// <value>The by set pos.</value>
        public List<int> BySetPos { get; set; }

        /// <summary>
        /// Gets or sets the 2-character code to identify in which day the work week starts (for the purpose of this rule). 
        /// If the interval of a WEEKLY rule is not the default interval (1) then you need to modify this setting. For example, 
        /// to start the week beginning on Tuesday and have an interval of every two weeks then WKST is needed so that the third 
        /// Monday week will fall in the proper week. 
        /// </summary>
        /// <value>The work week starts.</value>
        public Weekday WorkweekStarts { get; set; }

        /// <summary>
        /// Renders this instance.
        /// </summary>
        internal PdiHeader Render() {
            var header = new PdiHeader( "RRULE" );

            header.ValueParameters.Add( new KeyValues( "FREQ", Frequency.Name ) );
            // INTERVAL is always written, even when it equals the default of 1.
            header.ValueParameters.Add( new KeyValues( "INTERVAL", Interval.ToString() ) );

            if ( Count != null ) {
                header.ValueParameters.Add( new KeyValues( "COUNT", Count.ToString() ) );
            }

            if ( Until != null ) {
                // UNTIL is always converted to UTC and so always carries the Z suffix. A value
                // with Unspecified Kind is treated as local time by ToUniversalTime.
                header.ValueParameters.Add( new KeyValues( "UNTIL", VDateTime.RenderDateTime( Until.Value.ToUniversalTime() ) ) );
            }

            if ( BySecond != null ) {
                header.ValueParameters.Add( new KeyValues( "BYSECOND", BySecond.ToString() ) );
            }

            if ( ByMinute != null ) {
                header.ValueParameters.Add( new KeyValues( "BYMINUTE", ByMinute.ToString() ) );
            }

            if ( ByHour != null ) {
                header.ValueParameters.Add( new KeyValues( "BYHOUR", ByHour.ToString() ) );
            }

            // Empty lists are omitted, so a round trip through Parse gives empty lists again
            // rather than nulls.
            if ( ByDay.Count > 0 ) {
                header.ValueParameters.Add( new KeyValues( "BYDAY", ByDay.ConvertAll( x => x.Render() ) ) );
            }

            if ( ByMonths.Count > 0 ) {
                header.ValueParameters.Add( new KeyValues( "BYMONTH", ByMonths.ConvertAll( x => x.ToString() ) ) );
            }

            if ( ByWeekNumber.Count > 0 ) {
                header.ValueParameters.Add( new KeyValues( "BYWEEKNO", ByWeekNumber.ConvertAll( x => x.ToString() ) ) );
            }

            if ( ByYearDay.Count > 0 ) {
                header.ValueParameters.Add( new KeyValues( "BYYEARDAY", ByYearDay.ConvertAll( x => x.ToString() ) ) );
            }

            if ( ByMonthDay.Count > 0 ) {
                header.ValueParameters.Add( new KeyValues( "BYMONTHDAY", ByMonthDay.ConvertAll( x => x.ToString() ) ) );
            }

            if ( BySetPos.Count > 0 ) {
                header.ValueParameters.Add( new KeyValues( "BYSETPOS", BySetPos.ConvertAll( x => x.ToString() ) ) );
            }

            if ( WorkweekStarts != null ) {
                header.ValueParameters.Add( new KeyValues( "WKST", WorkweekStarts.Name ) );
            }

            return header;
        }
    }
}
