/*
 * Keys stored tokens by four strings (application, domain, domain complement and user), compared
 * ordinally, so schemes built from the same strings match both as dictionary keys and through ==.
 * Equals(object), the operators and GetHashCode all rest on the one ordinal Equals and the same
 * four strings, so equal schemes always hash alike.
 */
using System;

namespace Lanlavik.ServiceModel.Security
{
    /// <summary>
    /// Identifies whose tokens are stored: application, domain, domain complement (data set) and user.
    /// A value type, so that it serves as a dictionary key and compares by value.
    /// </summary>
    public struct TenantScheme : IEquatable<TenantScheme>
    {
        public TenantScheme(string applicationName, string domainId, string domainComplement, string userIdentifier)
        {
            ApplicationName = applicationName;
            DomainId = domainId;
            DomainComplement = domainComplement;
            UserIdentifier = userIdentifier;
        }

        public string ApplicationName { get; }

        public string DomainId { get; }

        public string DomainComplement { get; }

        public string UserIdentifier { get; }

        /// <summary>
        /// Lets a four-string tuple be cast in place, for example (TenantScheme)("app", "d1", "c",
        /// "u"), with the fields taken in tuple order.
        /// </summary>
        public static explicit operator TenantScheme((string applicationName, string domainId, string domainComplement, string userIdentifier) value)
        {
            return new TenantScheme(value.applicationName, value.domainId, value.domainComplement, value.userIdentifier);
        }

        /// <summary>
        /// Case matters, so "App" and "app" differ; two null fields compare equal, so
        /// default(TenantScheme) equals another default.
        /// </summary>
        public bool Equals(TenantScheme other)
        {
            return string.Equals(ApplicationName, other.ApplicationName, StringComparison.Ordinal)
                && string.Equals(DomainId, other.DomainId, StringComparison.Ordinal)
                && string.Equals(DomainComplement, other.DomainComplement, StringComparison.Ordinal)
                && string.Equals(UserIdentifier, other.UserIdentifier, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is TenantScheme other && Equals(other);
        }

        public override int GetHashCode()
        {
            // The tuple hash combines the four strings' own hashes, which are ordinal, matching
            // the ordinal Equals above.
            return (ApplicationName, DomainId, DomainComplement, UserIdentifier).GetHashCode();
        }

        public static bool operator ==(TenantScheme left, TenantScheme right) => left.Equals(right);

        public static bool operator !=(TenantScheme left, TenantScheme right) => !left.Equals(right);

        public override string ToString()
        {
            // Null fields print empty: ("a", null, "c", "u") gives "a//c/u".
            return $"{ApplicationName}/{DomainId}/{DomainComplement}/{UserIdentifier}";
        }
    }
}
