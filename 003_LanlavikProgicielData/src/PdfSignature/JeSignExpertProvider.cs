using System;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// The e-signature service's provider; holds the conversion of the service's timestamps
    /// (milliseconds since 1970-01-01 UTC) that its data classes use.
    /// </summary>
    internal class JeSignExpertProvider
    {
        internal static DateTime? TimeStampToDateTimeLocal(long timeStamp)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(timeStamp).LocalDateTime;
        }

        internal static DateTime? TimeStampToDateTimeLocal(string timeStamp)
        {
            long value;
            if (!long.TryParse(timeStamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return null;
            return TimeStampToDateTimeLocal(value);
        }
    }
}
