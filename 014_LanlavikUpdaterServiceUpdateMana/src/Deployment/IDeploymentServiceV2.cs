/*
 * WCF contract through which applications query and drive the local updater. They can ask for the
 * most relevant package for a DeploymentProviderInfosV1 and kind filter, fetch it as a stream,
 * start it, read or change updater settings, list registered updates and report a parameters
 * update. Each operation declares ApplicationFault, so failures can also reach callers as typed
 * SOAP faults.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Lanlavik.Data;
using Lanlavik.ServiceModel;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// Contract of the local updater service (DeploymentService) called by the applications and
    /// their client-side updater.
    /// </summary>
    [ServiceContract]
    public interface IDeploymentServiceV2
    {
        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult<SetupDescriptionV1> GetMostRelevantUpdateDescription(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 updateKindFilter);

        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult<SetupDescriptionV1> GetMostRelevantUpdateDescription2(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 updateKindFilter, GetMostRelevantUpdatesParamsV1 parameters);

        /// <summary>
        /// Message contracts in and out, as WCF requires for a Stream body. The package description
        /// goes in, and the checksum, size and business result come back as headers beside the
        /// stream.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SetupStreamResponseV1 GetUpdatePackageByStream(GetSetupParametersV1 param);

        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult StartUpdate(string applicationName, string applicationPath, Guid updateId, int sid);

        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult<ApplicationUpdaterSettingsV1> GetUpdaterSettings(string applicationName, string applicationPath);

        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult SetUpdaterSettings(ApplicationUpdaterSettingsV1 parameters);

        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult<List<ControllableUpdateDescriptionV1>> GetRegisteredUpdates(string applicationName, string applicationPath);

        [OperationContract]
        [FaultContract(typeof(ApplicationFault))]
        SimpleBusinessResult LogParameterUpdateState(string applicationName, string applicationPath, Guid paramId, bool isSuccess, string errorMessage);
    }
}
