/*
 * Merges the download states saved in the repository folder into the caller's list of updates.
 * Each saved download is matched to an existing update by file id or hash, or appended as a new
 * one. It then gets its saved description and a DownloadState derived from its running, downloaded
 * and error flags. When it should be ready, it also gets the absolute path of its package file in
 * the repository.
 */
using System;
using Lanlavik.UpdaterService.UpdateManager.Data;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager;

namespace Lanlavik.UpdaterService.Helpers
{
    class DownloadStatesProcessor : IDownloadStatesProcessor
    {
        public void UpdateDownloadStates(UpdaterRepositoryFolder UpdaterRepositoryFolder, UpdateProviderFile FileRepository, List<ControllableUpdateDescription> updates)
        {
            var downloadStates = new DownloadStates();
            downloadStates.Load(UpdaterRepositoryFolder.DownloadStateFileName);
            foreach (UpdateDescription download in downloadStates.UpdateDownloads)
            {
                ControllableUpdateDescription update = FindOrNew(updates, download);
                // This assignment must precede the next lookup, because FindOrNew's predicate
                // reads DownloadDescription of every entry, including the one it just appended.
                update.DownloadDescription = download;
                // Only a stopped, unfinished download with a non-empty error message is scheduled
                // again; a stopped download with no error, finished or not, counts as
                // ShouldBeReady.
                if (!download.DownloadRunning && !download.AlreadyDownloaded && !EnumerableHelper.IsNullOrEmpty(download.LastErrorMessage))
                {
                    update.DownloadState = DownloadState.ToDownloadAgain_DueToBadResult;
                }
                else
                {
                    update.DownloadState = download.DownloadRunning ? DownloadState.Downloading : DownloadState.ShouldBeReady;
                }

                if (update.DownloadState == DownloadState.ShouldBeReady)
                {
                    // The path is the repository folder joined with the file id plus the package
                    // extension, made absolute by FileInfo.
                    update.DownloadDescription.FullPathName = new FileInfo(Path.Combine(FileRepository.RepositoryFolder, update.DownloadDescription.FileId + DeploymentConst.SetupPackageExtention)).FullName;
                }
            }
        }

        /// <summary>
        /// Finds an update matching by file id (case-insensitive) or by hash. An update without a
        /// hash (one logged by LogParameterUpdateState) matches by its file id only. If none
        /// matches, appends a new one so every saved download appears in the list.
        /// </summary>
        private static ControllableUpdateDescription FindOrNew(List<ControllableUpdateDescription> updates, UpdateDescription download)
        {
            ControllableUpdateDescription update = updates.FirstOrDefault(u =>
            {
                // id identical
                if (String.Equals(u.DownloadDescription.FileId, download.FileId, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // hash identical
                if (u.DownloadDescription.Hash != null &&
                    String.Equals(u.DownloadDescription.Hash, download.Hash, StringComparison.Ordinal))
                {
                    return true;
                }

                return false;
            });

            if (update == null)
            {
                update = new ControllableUpdateDescription();
                updates.Add(update);
            }
            return update;
        }
    }
}
