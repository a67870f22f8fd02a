/*
 * Thin client for the central update service. Each method resolves IUpdateServiceV1 from the
 * service provider, builds a fresh updater authentication header, and runs one remote call inside
 * ResiliencePolicy.WebAccessBreakerPolicy. Every call is therefore cut off after the policy's
 * timeout, and once a timeout has opened the circuit, calls during the break fail at once without
 * reaching the service. No method catches anything, so timeout, broken-circuit and service
 * exceptions reach the caller.
 */
using System.Collections.ObjectModel;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;
using Lanlavik.ServiceModel;

namespace Lanlavik.UpdaterService.Helpers
{
    public static class FastUpdateService
    {
        internal static SimpleBusinessResult<UpdateDescriptionV1Collection> GetUpdates(GetUpdatesParamsV1 getUpdatesParams)
        {
            IUpdateServiceV1 centralizedService = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            AuthenticationHeaderV1 authenticationHeader = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            // The service and header are captured by the lambda, so the pessimistic timeout can
            // stop waiting while the call keeps running on its own task.
            return ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => centralizedService.GetUpdates(authenticationHeader, getUpdatesParams));
        }

        /// <summary>
        /// All ids go in one request, so a single timeout or open circuit fails the whole batch.
        /// </summary>
        internal static SimpleBusinessResult<System.Collections.Generic.List<PackageUpdateV1>> GetUpdatePackagesInfos(Collection<string> ids)
        {
            IUpdateServiceV1 centralizedService = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            AuthenticationHeaderV1 authenticationHeader = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            return ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => centralizedService.GetUpdatePackagesInfos(authenticationHeader, ids));
        }

        /// <summary>
        /// Nothing is returned to the caller; only an exception signals that the notification did
        /// not get through.
        /// </summary>
        internal static void Notify(string transactionId, SimpleBusinessResult simpleBusinessResult)
        {
            IUpdateServiceV1 centralizedService = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            AuthenticationHeaderV1 authenticationHeader = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => centralizedService.Notify(authenticationHeader, transactionId, simpleBusinessResult));
        }

        /// <summary>
        /// The result wraps the service's answer for one update id; when the call fails no result
        /// is produced and the exception propagates instead.
        /// </summary>
        internal static SimpleBusinessResult<bool> IsSetupStillValid(string updateId)
        {
            IUpdateServiceV1 centralizedService = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            AuthenticationHeaderV1 authenticationHeader = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            return ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => centralizedService.IsSetupStillValid(authenticationHeader, updateId));
        }

        internal static SimpleBusinessResult SendInstallationFeedback(Lanlavik.Data.Deployment.InstallationFeedback feedback)
        {
            IUpdateServiceV1 centralizedService = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            AuthenticationHeaderV1 authenticationHeader = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            return ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => centralizedService.SendInstallationFeedback(authenticationHeader, feedback));
        }

        internal static SimpleBusinessResult<PackageUpdateV1> GetUpdatePackageInfos(string updateId)
        {
            IUpdateServiceV1 centralizedService = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            AuthenticationHeaderV1 authenticationHeader = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            return ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => centralizedService.GetUpdatePackageInfos(authenticationHeader, updateId));
        }
    }
}
