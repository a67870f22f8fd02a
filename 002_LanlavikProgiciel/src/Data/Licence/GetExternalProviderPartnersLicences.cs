using System.Collections.ObjectModel;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// This method return the list of the id of partners licences for a provider
    /// </summary>
    /// <param name="providerClientId">Client Id of the provider</param>
    /// <param name="applicationName">ApplicationName</param>
    /// <param name="domainId">DomainId</param>
    /// <param name="maxLicencesPerCall">Max number of licence Id to return by call if there is more result use monitol to get next block</param>
    /// <param name="br">return the error</param>
    /// <returns>List of the licence id</returns>
    public delegate Collection<int> GetExternalProviderPartnersLicences(
        #region Technical Param
        string providerClientId, string applicationName, int domainId, out int maxLicencesPerCall,
        #endregion

        out BusinessResult br
    );
}
