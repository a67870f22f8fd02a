/*
 * Parses a version string with ApiVersion.TryParse and, unlike that method, throws a
 * FormatException naming the rejected string instead of returning false, so callers get either a
 * ready ApiVersion or an exception.
 */
using System;
using Microsoft.Web.Http;

namespace Lanlavik.Web.Http.Versioning
{
    internal static class ApiVersionHelper
    {
        internal static ApiVersion TryToConvert(string stringApiVersion)
        {
            ApiVersion version;
            if (!ApiVersion.TryParse(stringApiVersion, out version))
            {
                throw new FormatException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "'{0}' is not compatible with an Microsoft.Web.Http.ApiVersion object.", stringApiVersion));
            }

            return version;
        }
    }
}
