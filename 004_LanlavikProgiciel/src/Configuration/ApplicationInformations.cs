namespace Lanlavik.Progiciel.Configuration
{
    /// <summary>
    /// Paths of the running Progiciel application, set by the service application when it starts.
    /// </summary>
    public static class ApplicationInformations
    {
        /// <summary>
        /// Folder holding the service configuration files (the setup's ServicesParamsDirectoryPath).
        /// </summary>
        public static string ApplicationServiceConfigDirectoryPath { get; set; }
    }
}
