using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// Contract of the central update server: the updates offered to a client, the package
    /// descriptions, their validity and the reports sent back by the updater.
    /// </summary>
    [ServiceContract]
    public interface IUpdateServiceV1
    {
        [OperationContract]
        SimpleBusinessResult<UpdateDescriptionV1Collection> GetUpdates(AuthenticationHeaderV1 header, GetUpdatesParamsV1 parameters);

        [OperationContract]
        SimpleBusinessResult<List<PackageUpdateV1>> GetUpdatePackagesInfos(AuthenticationHeaderV1 header, Collection<string> updateIds);

        [OperationContract]
        SimpleBusinessResult<PackageUpdateV1> GetUpdatePackageInfos(AuthenticationHeaderV1 header, string updateId);

        [OperationContract]
        SimpleBusinessResult<bool> IsSetupStillValid(AuthenticationHeaderV1 header, string updateId);

        [OperationContract]
        SimpleBusinessResult Notify(AuthenticationHeaderV1 header, string transactionId, SimpleBusinessResult updaterError);

        [OperationContract]
        SimpleBusinessResult SendInstallationFeedback(AuthenticationHeaderV1 header, InstallationFeedback feedback);
    }
}
