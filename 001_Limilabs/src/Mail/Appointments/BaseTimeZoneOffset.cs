using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments {
    /// <summary>
    /// Represents "StandardOffset" or "DaylightOffset" element in iCalendar.
    /// </summary>
    [Serializable]
    public class BaseTimeZoneOffset : BasePdiEntity {
        /// <summary>
        /// Start date of this TimeZone Offset, in local time.
        /// </summary>
        public DateTime? Start { get; set; }
        /// <summary>
        /// Gets the recurrence rule.
        /// </summary>
        public RecurringRule RecurringRule { get; set; }

        /// <summary>
        /// Previous timezone offset from UTC.
        /// </summary>
        public TimeSpan? OffsetFrom { get; set; }
        /// <summary>
        /// Current timezone offset from UTC.
        /// </summary>
        public TimeSpan? OffsetTo { get; set; }

        /// <summary>
        /// Gets or sets timezone name eg. 'CET' or '+01:00'.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseTimeZoneOffset" /> class.
        /// </summary>
        public BaseTimeZoneOffset( string name ) : base( name ) {
        }

        /// <summary>
        /// Renders elements to the specified list of pdi headers.
        /// </summary>
        /// <param name="headers">The headers.</param>
        internal override void RenderOn( List<PdiHeader> headers ) {
            // Each header is written only when its value is set; TZNAME is always added, even when
            // Name is null.
            if ( Start != null ) {
                headers.Add( new PdiHeader( "DTSTART", VDateTime.RenderDateTime( Start.Value ) ) );
            }
            if ( OffsetFrom != null ) {
                headers.Add( new PdiHeader( "TZOFFSETFROM", TimeOffset.RenderHourMinute( OffsetFrom.Value ) ) );
            }
            if ( OffsetTo != null ) {
                headers.Add( new PdiHeader( "TZOFFSETTO", TimeOffset.RenderHourMinute( OffsetTo.Value ) ) );
            }
            // The rule renders itself as a single RRULE header, after the offsets.
            if ( RecurringRule != null ) {
                headers.Add( RecurringRule.Render() );
            }
            headers.Add( new PdiHeader( "TZNAME", Name ) );
        }

        /// <summary>
        /// Internals the parse.
        /// </summary>
        /// <param name="headers">The headers.</param>
        internal override void ParseInternal( List<PdiHeader> headers ) {
            var pdiHeaders = new PdiHeaderListWrapper( headers );

            // DTSTART is parsed without a null check on the result, so a missing value leaves
            // Start null and is not rejected here.
            Start = VDateTime.ParseDateTime( pdiHeaders.GetValue( "DTSTART" ) );    //Required

            // RRULE is optional; when absent, any RecurringRule already on this instance is kept.
            var rroule = pdiHeaders.GetHeader( "RRULE" );
            if (rroule != null) {
                RecurringRule = RecurringRule.Parse(rroule);
            }

            //TimeZone Offset
            OffsetFrom = TimeOffset.ParseHourMinute( pdiHeaders.GetValue( "TZOFFSETFROM" ) );
            // ParseHourMinute calls StartsWith on its argument, so a missing TZOFFSETFROM or
            // TZOFFSETTO value fails here rather than yielding null.
            OffsetTo = TimeOffset.ParseHourMinute( pdiHeaders.GetValue( "TZOFFSETTO" ) );
            Name = pdiHeaders.GetValue( "TZNAME" );
        }

        /// <summary>
        /// Copies the properties from source to this instance.
        /// </summary>
        /// <param name="source">The source.</param>
        internal void CopyFrom( BaseTimeZoneOffset source ) {
            Start = source.Start;
            // The rule is copied rather than shared, so editing the copy's rule lists does not
            // change the source; when the source has no rule, this instance keeps its own.
            if ( source.RecurringRule != null )
                RecurringRule = new RecurringRule( source.RecurringRule );
            OffsetFrom = source.OffsetFrom;
            OffsetTo = source.OffsetTo;
            Name = source.Name;
        }
    }
}
