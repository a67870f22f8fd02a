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
    [StandardFaults]
    public interface IDeploymentServiceV2
    {
        [OperationContract]
        SimpleBusinessResult<SetupDescriptionV1> GetMostRelevantUpdateDescription(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 updateKindFilter);

        [OperationContract]
        SimpleBusinessResult<SetupDescriptionV1> GetMostRelevantUpdateDescription2(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 updateKindFilter, GetMostRelevantUpdatesParamsV1 parameters);

        [OperationContract]
        SetupStreamResponseV1 GetUpdatePackageByStream(GetSetupParametersV1 param);

        [OperationContract]
        SimpleBusinessResult StartUpdate(string applicationName, string applicationPath, Guid updateId, int sid);

        [OperationContract]
        SimpleBusinessResult<ApplicationUpdaterSettingsV1> GetUpdaterSettings(string applicationName, string applicationPath);

        [OperationContract]
        SimpleBusinessResult SetUpdaterSettings(ApplicationUpdaterSettingsV1 parameters);

        [OperationContract]
        SimpleBusinessResult<List<ControllableUpdateDescriptionV1>> GetRegisteredUpdates(string applicationName, string applicationPath);

        [OperationContract]
        SimpleBusinessResult LogParameterUpdateState(string applicationName, string applicationPath, Guid paramId, bool isSuccess, string errorMessage);
    }
}
