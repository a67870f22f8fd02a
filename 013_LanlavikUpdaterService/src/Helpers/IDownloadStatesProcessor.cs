using System.Collections.Generic;
using Lanlavik.UpdaterService.UpdateManager;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// Merges the saved download states into the registered updates.
    /// </summary>
    internal interface IDownloadStatesProcessor
    {
        void UpdateDownloadStates(UpdaterRepositoryFolder UpdaterRepositoryFolder, UpdateProviderFile FileRepository, List<ControllableUpdateDescription> updates);
    }
}
