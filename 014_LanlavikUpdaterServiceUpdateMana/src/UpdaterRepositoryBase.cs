/*
 * Abstract contract for where update packages and their download jobs are kept. It covers the
 * in-progress and deployment folders, the recording of each job's life from AddJob through
 * SetDownloadComplete or SetDownloadError, and Complete for finished files. It also provides
 * lookups by job id or by partial description. Only GetFullDownloadPath is implemented here, and
 * it builds on the DownloadPath that a subclass supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanlavik.Data.Deployment;

namespace Lanlavik.UpdaterService.UpdateManager
{
    public abstract class UpdaterRepositoryBase
    {

        public abstract String DownloadPath { get; }

        public abstract String DeploymentPath { get; }

        /// <summary>
        /// Path.Combine returns fileName alone when fileName is rooted, so callers should pass a
        /// bare file name.
        /// </summary>
        public String GetFullDownloadPath(String fileName)
        {
            return Path.Combine(DownloadPath, fileName);
        }

        public abstract string UpdaterParametersFileName { get; }

        public abstract void Complete(String fileName, String hash);

        public abstract void Log(String logMessage, params object[] arg);

        public abstract void AddJob(Guid jobId, UpdateDescription update);

        public abstract void SetDownloadComplete(Guid jobId);

        public abstract void SetDownloadError(Guid jobId, String message);

        public abstract void SetUrlJobAndTransactionIds(UpdateDescription updateDescription, Guid jobId, String transactionId);

        public abstract bool AlreadyDownloaded(UpdateDescription update);

        public abstract bool IsDownloading(UpdateDescription update);

        public abstract bool AlreadyExist(UpdateDescription update);

        public abstract UpdateDescription Find(Guid jobId);

        public abstract UpdateDescription Find(UpdateDescription partialUpdateDescription);

        public abstract IEnumerable<UpdateDescription> AllRunningDownloads { get; }

        public abstract IEnumerable<UpdateDescription> AllDownloads { get; }

    }
}
