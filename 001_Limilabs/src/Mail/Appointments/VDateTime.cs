using System;
using System.Globalization;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments {
    [Serializable]
    internal class VDateTime {
        /// <summary>
        /// Gets or sets the date time.
        /// Local, if TimeZomeId is set; otherwise UTC.
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is all day event.
        /// </summary>
        /// <value> <c>true</c> if this instance is all day event; otherwise, <c>false</c>. </value>
        public bool IsAllDay { get; set; }
        /// <summary>
        /// Time zome identifier.
        /// </summary>
        public string TimeZomeId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDateTime"/> class.
        /// </summary>
        private VDateTime() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDateTime"/> class.
        /// DateTime have to be in UTC time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public VDateTime( DateTime dateTime ) : this( dateTime, null, false ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDateTime"/> class.
        /// DateTime have to be in local time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <param name="timeZoneId">The time zone identifier.</param>
        public VDateTime( DateTime dateTime, string timeZoneId ) : this( dateTime, timeZoneId, false ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDateTime" /> class.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <param name="timeZoneId">The time zone identifier.</param>
        /// <param name="isAllDay">if set to <c>true</c> [is all day].</param>
        public VDateTime( DateTime dateTime, string timeZoneId, bool isAllDay ) {
            // A timezone id names a local wall-clock time, so it cannot be combined with a UTC
            // value.
            if ( dateTime.Kind == DateTimeKind.Utc && timeZoneId != null ) {
                throw new Exception( "Please use local time (DateTimeKind.Local), when timeZoneId is specified" );
            }

            DateTime = dateTime;
            IsAllDay = isAllDay;
            TimeZomeId = timeZoneId;
        }

        /// <summary>
        /// Create pdi header.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public PdiHeader CreateHeader( string key ) {
            // The TZID parameter is written only for a non-empty id; otherwise the value is
            // written as UTC or floating time, depending on DateTime.Kind.
            bool hasTime = !String.IsNullOrEmpty( TimeZomeId );

            var header = new PdiHeader( key );
            if ( hasTime ) {
                header.KeyParameters.Add( new KeyValues( "TZID", TimeZomeId ) );
            }
            if ( IsAllDay ) {
                header.KeyParameters.Add( new KeyValues( "VALUE", "DATE" ) );
                header.RawValue = RenderDate( DateTime );
            }
            else {
                header.RawValue = RenderDateTime( DateTime );
            }

            return header;
        }

        /// <summary>
        /// Create VDateTime from PdiHeader.
        /// </summary>
        /// <param name="header">The header.</param>
        public static VDateTime Parse( PdiHeader header ) {
            var vDateTime = new VDateTime();

            // A VALUE=DATE parameter marks an all-day value with no time part.
            if ( header.GetKeyParameter( "VALUE" ) == "DATE" ) {
                // Value is read without a null check, so a header with no value throws here.
                vDateTime.DateTime = ParseDate( header.Value ).Value;
                vDateTime.IsAllDay = true;
            }
            else {
                vDateTime.DateTime = ParseDateTime( header.Value ).Value;
                vDateTime.IsAllDay = false;
            }

            vDateTime.TimeZomeId = header.GetKeyParameter( "TZID" );

            return vDateTime;
        }

        /// <summary>
        /// Parses the date time.
        /// </summary>
        /// <param name="value">The value.</param>
        public static DateTime? ParseDateTime( string value ) {
            if ( value == null )
                return null;

            // A trailing Z marks UTC. AssumeUniversal parses the value as UTC but returns it in
            // local time, so ToUniversalTime converts it back and the result has Kind Utc.
            if ( value.EndsWith( "Z" ) ) {
                DateTime utcTime = DateTime.ParseExact( value, "yyyyMMddTHHmmssZ", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal );
                return utcTime.ToUniversalTime();
            }

            // Values without Z are taken as local time; both the date-time and the date-only forms
            // are accepted.
            return DateTime.ParseExact( value, new[] {
                "yyyyMMddTHHmmss", //Format used in examples of iCalendar, but it should be avoided: http://tools.ietf.org/html/draft-ietf-calsify-rfc2445bis-10#section-3.3.5
                "yyyyMMdd"
            }, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal );
        }

        /// <summary>
        /// Parses the date.
        /// </summary>
        /// <param name="value">The value.</param>
        public static DateTime? ParseDate( string value ) {
            if ( value == null )
                return null;

            return DateTime.ParseExact( value, new[] {
                "yyyyMMdd"
            }, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None );
        }

        /// <summary>
        /// Renders the date time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public static string RenderDateTime( DateTime? dateTime ) {
            if ( dateTime == null )
                return null;

            // Only a UTC Kind gets the Z suffix. Local and unspecified values are written as
            // floating time.
            if ( dateTime.Value.Kind == DateTimeKind.Utc ) {
                return dateTime.Value.ToString( "yyyyMMddTHHmmssZ", DateTimeFormatInfo.InvariantInfo );
            }

            return dateTime.Value.ToString( "yyyyMMddTHHmmss", DateTimeFormatInfo.InvariantInfo );  //Format used in examples of iCalendar, but it should be avoided: http://tools.ietf.org/html/draft-ietf-calsify-rfc2445bis-10#section-3.3.5
        }

        /// <summary>
        /// Renders the date.
        /// </summary>
        /// <param name="date">The date.</param>
        public static string RenderDate( DateTime? date ) {
            if ( date == null )
                return null;

            return date.Value.ToString( "yyyyMMdd", DateTimeFormatInfo.InvariantInfo );
        }
    }
}
