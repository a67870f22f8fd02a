/*
 * Contract for the checks made around authentication: domain initialization, active maintenance
 * and a step after authentication, with the same method signatures as
 * IOnAuthenticationChecksStrategyParameters.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.Progiciel.Startup.Contracts
{
    public interface IOnAuthenticationChecksStrategy
	{
        bool IsApplicationDomainInitialized(int domainId, out BusinessResult br);
        bool CheckActiveMaintenanceAfterAuthentication();
        bool AfterAuthentication(User authenticatedUser, out BusinessResult br);
    }
}
