/*
 * Converts between TimeSpan offsets and signed four-digit hour-minute text such as "+0130" or
 * "-0500", as used for TZOFFSETFROM and TZOFFSETTO.
 */
using System;

namespace Limilabs.Mail.Appointments {
    [Serializable]
    internal class TimeOffset {
        public static string RenderHourMinute( TimeSpan span ) {
            // Hours and minutes are taken without sign and padded to two digits, and the sign is
            // added below, so -5h30m gives "-0530"; a zero span gets no sign and gives "0000".
            string time = Math.Abs( span.Hours ).ToString( "D2" ) + Math.Abs( span.Minutes ).ToString( "D2" );

            if ( span < TimeSpan.Zero ) {
                return "-" + time;
            }

            if ( span > TimeSpan.Zero ) {
                return "+" + time;
            }

            return time;
        }

        public static TimeSpan? ParseHourMinute( string value ) {
            bool minusSign = false;

            if ( value.StartsWith( "-" ) || value.StartsWith( "+" ) ) {
                if ( value.StartsWith( "-" ) ) {
                    minusSign = true;
                }

                // The sign is stripped before the length check, so "+0100" is read as "0100".
                value = value.Substring( 1 );
            }

            // Fewer than four characters after the sign gives null, and characters past the fourth
            // are ignored.
            if ( value.Length < 4 ) {
                return null;
            }

            int hh;
            int mm;

            if ( !int.TryParse( value.Substring( 0, 2 ), out hh ) ) {
                return null;
            }

            if ( !int.TryParse( value.Substring( 2, 2 ), out mm ) ) {
                return null;
            }

            // For example, "-0530" gives hh 5 and mm 30, which is then negated to -5:30.
            var span = new TimeSpan( hh, mm, 0 );

            if ( minusSign ) {
                span = span.Negate();
            }

            return span;
        }
    }
}
