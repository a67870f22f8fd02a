/*
 * Answers service queries about this application and the hosts it knows of, returning each answer
 * in a SimpleBusinessResult whose ErrorId and ErrorMessage carry failures instead of exceptions.
 * The address and cartography queries call the local directory service through the shared
 * ApplicationDirectoryAccessor singleton, and an EndpointNotFoundException from that service
 * becomes a communication-failure error. The other queries read local state: the configured
 * external endpoints, the deployment's application information and the databases listed by the SQL
 * helper. No state is kept between calls.
 */
using configuration = Lanlavik.ServiceModel.Activation.Configuration;

namespace Lanlavik.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Globalization;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Selectors;
    using System.ServiceModel.Security;

    using Lanlavik.Data;
    using Lanlavik.Diagnostics;
    using Lanlavik.ServiceModel.ApplicationDirectory;
    using Lanlavik.ServiceModel.Configuration;
    using Lanlavik.Progiciel.ServiceModel;
    using Lanlavik.Progiciel.ExternalContracts;

    public class ExternalServiceManagerV1 : ServiceBase, IExternalServiceManagerV1
    {
        /// <summary>
        /// Adresses des points d'accès de l'application tierce pour le type de configuration demandé
        /// </summary>
        public SimpleBusinessResult<Collection<string>> GetAddressesOfTheThirdPartyApplication(string applicationName, ConfigurationType configType)
        {
            SimpleBusinessResult<Collection<string>> result = new SimpleBusinessResult<Collection<string>>();
            Collection<string> addresseList = new Collection<string>();
            // Value stays null on the two early-return error paths, so callers can tell a failed
            // lookup from a successful one that found no address.
            result.Value = null;

            // Checked before any remote call, so an unconfigured directory is reported with its
            // own error id rather than surfacing as a communication exception.
            if (!ApplicationDirectoryAccessor.Instance.CanCommunicateWithApplicationDirectory())
            {
                result.ErrorId = ConstClass.IdApplicationDirectoryNotConfigured;
                result.ErrorMessage = ConstClass.MsgApplicationDirectoryNotConfigured;
                Trace.WriteLine(result.ErrorMessage + " (" + result.ErrorId.ToString(CultureInfo.InvariantCulture) + ")", TraceLevel.Error);
                return result;
            }

            try
            {
                SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> resultAccess = new SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>>();
                // Local asks only for hosts registered locally; every other configuration type
                // asks for all registered hosts of the application.
                if (configType == ConfigurationType.Local)
                {
                    resultAccess = ApplicationDirectoryAccessor.Instance.LocalApplicationDirectoryService.GetRegisteredLocalServiceHostApplications(applicationName);
                }
                else
                {
                    resultAccess = ApplicationDirectoryAccessor.Instance.LocalApplicationDirectoryService.GetRegisteredServiceHostApplications(applicationName);
                }

                if (resultAccess.IsSuccess)
                {
                    IEnumerable<ServiceHostApplicationInfosV1> appHosts = null;
                    try
                    {
                        // Sorting uses System.Version so the comparison is numeric: "1.9" comes
                        // before "1.10", which plain string ordering would reverse.
                        var appHostsList = resultAccess.Value.ToList();
                        // Hosts are ordered by ascending application version so addresses of older
                        // versions come first. The ordering is materialized here, so a malformed
                        // version string throws inside this inner try.
                        appHosts = appHostsList.OrderBy(host => new Version(host.ApplicationVersion)).ToList();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.ToString(), TraceLevel.Error);
                        // If the ordering fails, addresses are still collected, just in the order
                        // the directory returned the hosts.
                        appHosts = resultAccess.Value;
                    }

                    foreach (ServiceHostApplicationInfosV1 serviceHostApp
                        in appHosts)
                    {
                        foreach (AccessPointV1 aPoint in serviceHostApp.PointsOfAccess)
                        {
                            // A host can expose access points for several configuration types;
                            // only those matching the requested type are kept, so a host with only
                            // Local points adds nothing to a non-local query.
                            if (aPoint.ConfigType == configType)
                            {
                                addresseList.Add(aPoint.Address);
                            }
                        }
                    }
                }
                else
                {
                    // A failed directory result is passed on with the directory's own message,
                    // under an error id that marks the directory call itself as failed.
                    result.ErrorId = ConstClass.IdCallToApplicationDirectoryResultFail;
                    result.ErrorMessage = resultAccess.ErrorMessage;
                    Trace.WriteLine(result.ErrorMessage + " (" + result.ErrorId.ToString(CultureInfo.InvariantCulture) + ")", TraceLevel.Error);
                    return result;
                }
            }
            catch (EndpointNotFoundException endpointError)
            {
                // Unlike the other error paths this one does not return, so execution reaches the
                // assignment below and Value holds the addresses gathered before the exception,
                // often an empty collection.
                result.ErrorId = ConstClass.IdCallToApplicationDirectoryCommunicationFail;
                result.ErrorMessage = endpointError.Message;
                Trace.Write(endpointError);
            }
            result.Value = addresseList;
            return result;
        }

        public SimpleBusinessResult<Collection<ExternalServiceEndPointV1>> GetExternalEndPointList(ExternalContextV1 externalContext)
        {
            SimpleBusinessResult<Collection<ExternalServiceEndPointV1>> result = new SimpleBusinessResult<Collection<ExternalServiceEndPointV1>>();
            result.Value = new Collection<ExternalServiceEndPointV1>();

            // When no external endpoints are configured the result is an empty collection with no
            // error set.
            if (ExternalServiceEndpointsCollections.Instance.ExternalServiceEndPoints != null)
            {
                // A null context skips the context check, so anonymous callers receive the list; a
                // non-null context must pass CheckContext or the list stays empty and an error is
                // set.
                if (externalContext == null || ServiceApplicationBase.Instance.CheckContext(externalContext))
                {
                    foreach (configuration.ServiceEndPoint serviceEndPoint in ExternalServiceEndpointsCollections.Instance.ExternalServiceEndPoints)
                    {
                        ExternalServiceEndPointV1 extServiceEndPoint = new ExternalServiceEndPointV1();
                        // The public address meant for external clients is returned, not the
                        // endpoint's internal address.
                        extServiceEndPoint.Address = serviceEndPoint.GetPublicAddressForExternalClients();
                        extServiceEndPoint.ContractName = serviceEndPoint.Contract;
                        result.Value.Add(extServiceEndPoint);
                    }
                }
                else
                {
                    result.ErrorId = ConstClass.IdExternalServiceManagerContextFail;
                    result.ErrorMessage = ConstClass.MsgExternalServiceManagerContextFail;
                }
            }
            return result;
        }

        public SimpleBusinessResult<ServiceApplicationDescriptionV1> GetApplicationHostInfos()
        {
            var result = new SimpleBusinessResult<ServiceApplicationDescriptionV1>();
            // The description is copied field by field from the deployment's application
            // information; nothing is computed or checked here.
            result.Value = new ServiceApplicationDescriptionV1(ConfigurationDeployment.ApplicationInformations.ApplicationName)
            {
                ActivationMinVersion = ConfigurationDeployment.ApplicationInformations.ActivationMinVersion,
                ApplicationName = ConfigurationDeployment.ApplicationInformations.ApplicationName,
                ApplicationRadical = ConfigurationDeployment.ApplicationInformations.ApplicationRadical,
                CurrentBaseVersion = ConfigurationDeployment.ApplicationInformations.CurrentBaseVersion,
                ExpiryDate = ConfigurationDeployment.ApplicationInformations.ExpiryDate,
                MobileSynchroVersion = ConfigurationDeployment.ApplicationInformations.MobileSynchroVersion,
                SetupApplicationName = ConfigurationDeployment.ApplicationInformations.SetupApplicationName,
                Version = ConfigurationDeployment.ApplicationInformations.Version,
                VersionBaseMax = ConfigurationDeployment.ApplicationInformations.VersionBaseMax,
                VersionBaseMin = ConfigurationDeployment.ApplicationInformations.VersionBaseMin
            };

            return result;
        }

        public SimpleBusinessResult<Collection<Cartography.DataBaseContextV1>> GetDataBaseContextList()
        {
            SimpleBusinessResult<Collection<Cartography.DataBaseContextV1>> result = new SimpleBusinessResult<Collection<Cartography.DataBaseContextV1>>();

            Collection<Cartography.DataBaseContextV1> databaseContextCollection = new Collection<Cartography.DataBaseContextV1>();

            Data.SqlClient.SqlHelper sqlHelper = new Data.SqlClient.SqlHelper();
            // Each entry maps a database name (key) to its file name (value); the collection
            // follows the dictionary's enumeration order.
            Dictionary<string, string> databaseMachineGuidList = sqlHelper.GetBases();

            foreach (KeyValuePair<string, string> kvp in databaseMachineGuidList)
            {
                Cartography.DataBaseContextV1 dataBaseContext = new Cartography.DataBaseContextV1();
                dataBaseContext.DataBaseName = kvp.Key;
                dataBaseContext.DataBaseFileName = kvp.Value;
                databaseContextCollection.Add(dataBaseContext);
            }

            result.Value = databaseContextCollection;

            return result;
        }

        public SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> GetFullCartography()
        {
            SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> result = new SimpleBusinessResult<Cartography.ExternalServicesCartographyV1>();

            try
            {
                // The result object created above is replaced by the directory service's own
                // result, errors included; it is only kept when the call throws.
                result = ApplicationDirectoryAccessor.Instance.LocalApplicationDirectoryService.GetFullCartography();
            }
            catch (EndpointNotFoundException endpointError)
            {
                // Only EndpointNotFoundException is converted into an error result; any other
                // exception from the directory call propagates to the caller.
                result.ErrorId = ConstClass.IdCallToApplicationDirectoryCommunicationFail;
                result.ErrorMessage = endpointError.Message;
                Trace.Write(endpointError);
            }

            return result;
        }

        public SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> GetLocalCartography()
        {
            SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> result = new SimpleBusinessResult<Cartography.ExternalServicesCartographyV1>();

            try
            {
                // Same pattern as the full cartography query: the service's result replaces the
                // local one, and an unreachable endpoint becomes a communication-failure error.
                result = ApplicationDirectoryAccessor.Instance.LocalApplicationDirectoryService.GetLocalCartography();
            }
            catch (EndpointNotFoundException endpointError)
            {
                result.ErrorId = ConstClass.IdCallToApplicationDirectoryCommunicationFail;
                result.ErrorMessage = endpointError.Message;
                Trace.Write(endpointError);
            }

            return result;
        }
    }
}
