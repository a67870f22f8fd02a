using System.Collections.Generic;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// Fills in the installed applications and versions of each registered update.
    /// </summary>
    internal interface ITargetedInstallationsDataProcessor
    {
        void UpdateTargetedInstallationsData(List<ControllableUpdateDescription> updates);
    }
}
