using System.Collections.Generic;
namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// IDomainLocationSearchProvider
    /// </summary>
    public interface IDomainLocationSearchProvider
    {
        /// <summary>
        /// Gets the application domains.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="applicationName">Name of the application.</param>
        IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName);

        /// <summary>
        /// Gets the application domains.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="domainId">The domain id.</param>
        IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, int domainId);

        /// <summary>
        /// Gets the application domains.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="clientId">The client id.</param>
        IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, string clientId);

        /// <summary>
        /// Gets the application domains.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="dataSetLabel">The data set label.</param>
        /// <param name="clientId">The client id.</param>
        IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, string dataSetLabel, string clientId);

        /// <summary>
        /// Gets the application domain.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="dataSetLabel">The data set label.</param>
        /// <param name="domainId">The domain id.</param>
        DomainLocation GetApplicationDomain(string[] dataSources, string applicationName, string dataSetLabel, int domainId);

        /// <summary>
        /// Gets the domain occurences.
        /// </summary>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="datasetLabel">The datasetLabel.</param>
        /// <param name="domainId">The domain id.</param>
        IEnumerable<DomainLocation> GetDomainOccurences(string[] dataSources, string datasetLabel, int domainId);
    }
}
