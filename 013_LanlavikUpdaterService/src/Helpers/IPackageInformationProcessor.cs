using System.Collections.Generic;
using Lanlavik.Data;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// Refreshes the package descriptions of the registered updates from the repository and the
    /// central server.
    /// </summary>
    internal interface IPackageInformationProcessor
    {
        SimpleBusinessResult UpdateAllPackageInformations(UpdateProviderFile FileRepository, List<ControllableUpdateDescription> updates);
    }
}
