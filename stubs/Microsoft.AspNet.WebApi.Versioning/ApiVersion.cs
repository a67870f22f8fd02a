// Stand-in for Microsoft.AspNet.WebApi.Versioning (ApiVersion), which NuGet does not serve here.
// A version is "major" or "major.minor"; versions compare by number.
using System;
using System.Globalization;

namespace Microsoft.Web.Http
{
    public sealed class ApiVersion : IEquatable<ApiVersion>, IComparable<ApiVersion>
    {
        public ApiVersion(int majorVersion, int minorVersion)
        {
            if (majorVersion < 0 || minorVersion < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(majorVersion));
            }
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public int MajorVersion { get; }

        public int MinorVersion { get; }

        public static ApiVersion Parse(string text)
        {
            if (!TryParse(text, out ApiVersion version))
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid API version.", text));
            }
            return version;
        }

        public static bool TryParse(string text, out ApiVersion version)
        {
            version = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            // Only "major" or "major.minor" digits parse here. The library's ApiVersion also
            // accepts a group date and a status suffix such as "1.0-beta", which this stub
            // rejects.
            string[] parts = text.Trim().Split('.');
            if (parts.Length > 2
                || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int major)
                || (parts.Length == 2 && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int _)))
            {
                return false;
            }
            int minor = parts.Length == 2 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            version = new ApiVersion(major, minor);
            return true;
        }

        public int CompareTo(ApiVersion other)
        {
            if (other is null)
            {
                return 1;
            }
            int result = MajorVersion.CompareTo(other.MajorVersion);
            return result != 0 ? result : MinorVersion.CompareTo(other.MinorVersion);
        }

        public bool Equals(ApiVersion other) => !(other is null) && CompareTo(other) == 0;

        public override bool Equals(object obj) => Equals(obj as ApiVersion);

        public override int GetHashCode() => (MajorVersion * 397) ^ MinorVersion;

        public override string ToString() => MajorVersion.ToString(CultureInfo.InvariantCulture) + "." + MinorVersion.ToString(CultureInfo.InvariantCulture);

        private static int Compare(ApiVersion v1, ApiVersion v2) => v1 is null ? (v2 is null ? 0 : -1) : v1.CompareTo(v2);

        public static bool operator ==(ApiVersion v1, ApiVersion v2) => Compare(v1, v2) == 0;
        public static bool operator !=(ApiVersion v1, ApiVersion v2) => Compare(v1, v2) != 0;
        public static bool operator <(ApiVersion v1, ApiVersion v2) => Compare(v1, v2) < 0;
        public static bool operator <=(ApiVersion v1, ApiVersion v2) => Compare(v1, v2) <= 0;
        public static bool operator >(ApiVersion v1, ApiVersion v2) => Compare(v1, v2) > 0;
        public static bool operator >=(ApiVersion v1, ApiVersion v2) => Compare(v1, v2) >= 0;
    }
}

namespace Microsoft.Web.Http.Versioning
{
    using System.Collections.Generic;

    [Flags]
    public enum ApiVersionProviderOptions
    {
        None = 0,
        Deprecated = 1,
    }

    /// <summary>Given by an attribute on a controller: the API versions that it serves.</summary>
    public interface IApiVersionProvider
    {
        ApiVersionProviderOptions Options { get; }
        IReadOnlyList<ApiVersion> Versions { get; }
    }
}
