/*
 * Converts between DateTime values and the date text in mail headers. Parse strips comments and
 * adds a sign to an unsigned 0000 offset. It then tries the fixed formats, then a trailing textual
 * zone name, then a culture-sensitive generic parse, and returns the first success, or null on
 * empty input or when all three fail. GetString writes the invariant-culture form with the colon
 * removed from the offset.
 */
using System;
using System.Globalization;
using Limilabs.Client.IMAP;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Parsers;
using Limilabs.Parsers;

// ReSharper disable CheckNamespace
namespace Limilabs.Mail.Headers.Listeners.Date
// ReSharper restore CheckNamespace
{
    class DateTimeParser
    {
        /// <summary>
        /// These are tried together by TryParseExact with invariant culture; %d accepts one- or
        /// two-digit days, and zzzz needs a signed numeric offset, which is why an unsigned 0000 is
        /// corrected first.
        /// </summary>
        static readonly string[] _exactFormats = 
            new[] {
                "ddd, %d MMM yyyy HH:mm:ss zzzz",
                "ddd, %d MMM yyyy HH:mm zzzz",
                "%d MMM yyyy HH:mm:ss zzzz",
                "%d MMM yyyy HH:mm zzzz",
                "ddd, MMM %d yyyy HH:mm:ss zzzz"
            };

        public static string GetString(DateTime dateTime)
        {            
            string value =
                dateTime.ToString("ddd, dd MMM yyyy HH:mm:ss zzzz", DateTimeFormatInfo.InvariantInfo);

            return RemoveColonFromTimeZone(value);
        }

        public static DateTime? Parse(string dateTimeString)
        {
            if (String.IsNullOrEmpty(dateTimeString))
                return null;

            dateTimeString = new CommentsRemover().Remove(dateTimeString);
            dateTimeString = CorrectZeroTimeZoneWithoutSign(dateTimeString);

            DateTime? dateTime;
            dateTime = TryParseWithExactFormats(dateTimeString);
            if (dateTime != null)
                return dateTime;

            dateTime = TryParseTextTimeZones(dateTimeString);
            if (dateTime != null)
                return dateTime;

            dateTime = TryParseGeneric(dateTimeString);
            return dateTime;
        }

        /// <summary>
        /// Handles offsets given as names: the last space-separated token, with surrounding quotes
        /// removed, is looked up with TimeZone.From, and the text before it is parsed generically.
        /// </summary>
        static DateTime? TryParseTextTimeZones(string dateTimeString)
        {
            dateTimeString = dateTimeString.Trim();

            int lastIndexOfSpace = dateTimeString.LastIndexOf(' ');
            if (lastIndexOfSpace == -1)
                return null;

            string timeZoneTokenTextual = dateTimeString.Substring(lastIndexOfSpace + 1);
            timeZoneTokenTextual = Quotes.TrimRemove(timeZoneTokenTextual);


            var timeZone = TimeZone.From(timeZoneTokenTextual);
            if (timeZone == null)
                return null;

            string dateTimeWithoutTimeZone = dateTimeString.Substring(0, lastIndexOfSpace);

            var dateTime = TryParseGeneric(dateTimeWithoutTimeZone);
            if (dateTime == null)
                return null;

            // Subtracting the offset gives UTC; with an offset of +120 minutes, 12:00 becomes
            // 10:00.
            var utcTime = 
                dateTime.Value.AddMinutes(-timeZone.OffsetInMinutes);

            // Rebuilding with DateTimeKind.Utc makes ToLocalTime convert from UTC whatever kind
            // TryParse produced; parts below a second are dropped.
            var localTime = 
                new DateTime(utcTime.Year, utcTime.Month, utcTime.Day, utcTime.Hour, utcTime.Minute, utcTime.Second, DateTimeKind.Utc).ToLocalTime();

            return localTime;
        }

        static DateTime? TryParseGeneric(string dateTimeString)
        {
            DateTime result;
            if (!DateTime.TryParse(dateTimeString, out result))
                return null;
            return result;
        }

        static DateTime? TryParseWithExactFormats(string dateTimeString)
        {
            DateTime result;
            if (!DateTime.TryParseExact(dateTimeString, _exactFormats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowWhiteSpaces, out result))
                return null;
            return result;
        }

        static string CorrectZeroTimeZoneWithoutSign(string dateString)
        {
            // For example, text ending 10:00:00 0000 becomes 10:00:00 +0000, so the zzzz formats
            // can match it.
            if (dateString.EndsWith(" 0000"))
                dateString =
                    dateString.Replace(" 0000", " +0000");
            return dateString;
        }

        static string RemoveColonFromTimeZone(string value)
        {
            // zzzz writes the offset as, for example, +02:00, whose colon is the last one in the
            // string; removing it gives +0200.
            return value.Remove(value.LastIndexOf(':'), 1);
        }
    }
}
