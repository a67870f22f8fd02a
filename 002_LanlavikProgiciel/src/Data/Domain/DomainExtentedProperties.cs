namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Extended properties keys.
    /// </summary>
    public static class DomainExtentedProperties
    {
        /// <summary>
        /// Application name.
        /// </summary>
        public const string ApplicationName = "ApplicationName";
        
        /// <summary>
        /// Label of dataset the domain is from.
        /// </summary>
        public const string DataSetLabel = "DataSetLabel";

        /// <summary>
        /// Minimum schema base version supported by the app that created this domain.
        /// </summary>
        public const string VersionBase = "VersionBase";

        /// <summary>
        /// Schema version of the domain.
        /// </summary>
        public const string VersionSchema = "Version";

        /// <summary>
        /// Data set for specific client.
        /// </summary>
        public const string ClientDataSetLabel = "ClientDataSetLabel";
    }
}
