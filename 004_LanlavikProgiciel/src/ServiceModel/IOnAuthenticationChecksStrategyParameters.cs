/*
 * Declares the checks made around authentication: domain initialization, active maintenance and a
 * step after authentication, where the two methods with out parameters also return a
 * BusinessResult.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.Progiciel.ServiceModel
{
    public interface IOnAuthenticationChecksStrategyParameters
	{
        bool IsApplicationDomainInitialized(int domainId, out BusinessResult br);
        bool CheckActiveMaintenanceAfterAuthentication();
        bool AfterAuthentication(User authenticatedUser, out BusinessResult br);
    }
}
