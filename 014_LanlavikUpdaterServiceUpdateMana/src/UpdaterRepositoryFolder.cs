/*
 * Keeps download jobs in a DownloadStates object that is loaded from state.xml in the constructor
 * and rewritten after every change. A job is registered by AddJob. SetUrlJobAndTransactionIds can
 * reattach an existing entry, matched by file name and hash, to a new job. SetDownloadComplete or
 * SetDownloadError then closes it, and Complete moves the finished item out of the temp folder
 * with a .sha1 file beside it. Log appends to log.txt under a static lock of its own. Most queries
 * take _lock, but the two Find overloads taking a job id or a description, and both All
 * properties, do not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.UpdateManager
{
    /// <summary>
    /// Stores jobs under &lt;parent&gt;\Deployment. Finished items go to Downloaded, files in
    /// progress to Updater\Temp, and state and log files to Updater\State. Every change to job
    /// state is done under _lock and then saved to state.xml.
    /// </summary>
    public class UpdaterRepositoryFolder : UpdaterRepositoryBase
    {
        private const string DeploymentFolder = "Deployment";
        private const string DeploymentDownloadedFolder = "Downloaded";
        private const string UpdaterFolder = "Updater";
        private const string DownloadingFolder = "Temp";
        private const string DownloadState = "State";

        private readonly string _repositoryRootFolder;
        private readonly string _repositoryDeploymentRootFolder;
        private readonly string _repositoryUpdaterFolder;

        private readonly DownloadStates _downloadStates;
        private readonly object _lock = new object();
        /// <summary>
        /// Compared against IOException.HResult in Complete's catch filter; only exceptions
        /// carrying this value trigger the retry.
        /// </summary>
        private readonly int ERROR_SHARING_VIOLATION = unchecked((int)0x80070020);

        public UpdaterRepositoryFolder(string repositoryParentRootFolder)
        {
            //Double chemin root
            _repositoryRootFolder = System.IO.Path.Combine(repositoryParentRootFolder, DeploymentFolder);
            // File.Exists is false for a directory, so CreateDirectory runs each time; it does
            // nothing when the folder already exists.
            if (!File.Exists(_repositoryRootFolder))
                Directory.CreateDirectory(_repositoryRootFolder);

            _repositoryDeploymentRootFolder = System.IO.Path.Combine(_repositoryRootFolder, DeploymentDownloadedFolder);
            if (!File.Exists(_repositoryDeploymentRootFolder))
                Directory.CreateDirectory(_repositoryDeploymentRootFolder);

            //Création des sous répertoires
            _repositoryUpdaterFolder = System.IO.Path.Combine(_repositoryRootFolder, UpdaterFolder);
            if (!File.Exists(_repositoryUpdaterFolder))
                Directory.CreateDirectory(_repositoryUpdaterFolder);

            if (!File.Exists(System.IO.Path.Combine(_repositoryUpdaterFolder, DownloadingFolder)))
                Directory.CreateDirectory(System.IO.Path.Combine(_repositoryUpdaterFolder, DownloadingFolder));

            if (!File.Exists(System.IO.Path.Combine(_repositoryUpdaterFolder, DownloadState)))
                Directory.CreateDirectory(System.IO.Path.Combine(_repositoryUpdaterFolder, DownloadState));

            // State is loaded last, once the State folder that holds state.xml is sure to exist.
            _downloadStates = new DownloadStates();
            LoadState();
        }

        /// <summary>
        /// Resolves to the same folder as _repositoryDeploymentRootFolder.
        /// </summary>
        public override string DeploymentPath
        {
            get { return System.IO.Path.Combine(_repositoryRootFolder, DeploymentDownloadedFolder); }
        }
        public string CompleteUpdateStatesFileName
        {
            get { return System.IO.Path.Combine(System.IO.Path.Combine(_repositoryUpdaterFolder, UpdaterRepositoryFolder.DownloadState), "UpdateDescriptions.json"); }
        }

        /// <summary>
        /// The Temp folder where files are written while downloading; GetFullDownloadPath builds on
        /// it.
        /// </summary>
        public override string DownloadPath
        {
            get { return System.IO.Path.Combine(_repositoryUpdaterFolder, UpdaterRepositoryFolder.DownloadingFolder); }
        }

        public string DownloadStateFileName
        {
            get { return System.IO.Path.Combine(System.IO.Path.Combine(_repositoryUpdaterFolder, DownloadState), "state.xml"); }
        }

        /// <summary>
        /// Kept in the State folder and read anew by Find(String, String) on each call.
        /// </summary>
        public override string UpdaterParametersFileName
        {
            get { return System.IO.Path.Combine(System.IO.Path.Combine(_repositoryUpdaterFolder, UpdaterRepositoryFolder.DownloadState), "UpdaterParameters.xml"); }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Double Dispose nécéssaire")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Security", "CA5394:Ne pas utiliser de sélection aléatoire non sécurisée", Justification = "Suppression de masse")]
        public override void Complete(string fileName, string hash)
        {
            lock (_lock)
            {
                System.Diagnostics.Trace.TraceInformation("Déplacement du fichier {0} vers le chemin {1}", GetFullDownloadPath(fileName), Path.Combine(DeploymentPath, fileName));

                // A DirectoryNotFoundException from either move is swallowed only when the
                // destination already exists, meaning an earlier call already moved it; otherwise
                // it is rethrown.
                try
                {
                    // A package downloaded again (re-published under the same name) replaces the
                    // one that stayed here.
                    if (File.Exists(GetFullDownloadPath(fileName)))
                        File.Delete(Path.Combine(DeploymentPath, fileName));
                    try
                    {
                        // File.Delete above does nothing when no target exists, so a name
                        // delivered for the first time goes straight to this move.
                        Directory.Move(GetFullDownloadPath(fileName), Path.Combine(DeploymentPath, fileName));
                    }
                    catch (IOException e) when (e.HResult == ERROR_SHARING_VIOLATION)
                    {
                        // One retry after a random wait of 100 to 499 ms, since Next(400) gives 0
                        // to 399; a second failure, or any other IOException, escapes.
                        Thread.Sleep(new Random().Next(400) + 100);
                        Directory.Move(GetFullDownloadPath(fileName), Path.Combine(DeploymentPath, fileName));
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    if (!File.Exists(Path.Combine(DeploymentPath, fileName)))
                        throw;
                }

                // FileMode.Create truncates an existing .sha1 file, so the stored hash always
                // belongs to the latest delivery.
                using (Stream hashStream = new FileStream(Path.Combine(DeploymentPath, fileName + ".sha1"), FileMode.Create))
                {
                    hashStream.Seek(0, SeekOrigin.Begin);
                    // Disposing the writer also disposes the stream, which the outer using then
                    // disposes again; the CA2202 suppression covers this.
                    using (StreamWriter hashWriter = new StreamWriter(hashStream))
                    {
                        hashWriter.Write(hash);
                        hashWriter.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Static, so every instance in the process shares it and log lines from different
        /// repositories are never written at the same time.
        /// </summary>
        private static readonly object _logLock = new object();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Double Dispose nécéssaire")]
        public override void Log(string logMessage, params object[] arg)
        {
            lock (_logLock)
            {
                // OpenOrCreate followed by seeking to the end appends; FileShare.ReadWrite lets
                // other readers and writers open log.txt meanwhile.
                using (Stream stateStream = new FileStream(Path.Combine(Path.Combine(_repositoryUpdaterFolder, DownloadState), "log.txt"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stateStream.Seek(0, SeekOrigin.End);
                    // The line break is added to the format before formatting, so logMessage must
                    // be a valid format string for arg: "a {0}" with no arguments throws
                    // FormatException.
                    string formatedMessage = String.Format(CultureInfo.InvariantCulture, logMessage + "\r\n", arg);
                    using (StreamWriter stateWriter = new StreamWriter(stateStream))
                    {
                        stateWriter.Write(formatedMessage);
                        stateWriter.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Marks the description as running, stamps its start with local time and appends it
        /// without looking for an existing entry, then saves the state.
        /// </summary>
        public override void AddJob(Guid jobId, UpdateDescription update)
        {
            Requires.NotNull(update, "update");

            lock (_lock)
            {
                update.JobId = jobId;
                update.DownloadRunning = true;
                update.DownloadStartDate = DateTime.Now;
                _downloadStates.UpdateDownloads.Add(update);
                SaveState();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when no stored entry has this job id; Find is safe to
        /// call here because _lock is already held.
        /// </summary>
        public override void SetDownloadComplete(Guid jobId)
        {
            lock (_lock)
            {
                UpdateDescription update = Find(jobId);
                if (update != null)
                {
                    update.AlreadyDownloaded = true;
                    update.DownloadRunning = false;
                    update.DownloadEndDate = DateTime.Now;
                    SaveState();
                }
                else
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Clears AlreadyDownloaded and counts the failure, so an entry at 2 attempts moves to 3,
        /// keeping the message for later.
        /// </summary>
        public override void SetDownloadError(Guid jobId, String message)
        {
            lock (_lock)
            {
                UpdateDescription update = Find(jobId);
                if (update != null)
                {
                    update.AlreadyDownloaded = false;
                    update.DownloadRunning = false;
                    update.DownloadAttempts = update.DownloadAttempts + 1;
                    update.LastErrorMessage = message;
                    SaveState();
                }
                else
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The stored entry is found by file name and hash, not by job id; its job id, transaction
        /// id and address are replaced with the new ones, and it is marked running again.
        /// </summary>
        public override void SetUrlJobAndTransactionIds(UpdateDescription updateDescription, Guid jobId, string transactionId)
        {
            Requires.NotNull(updateDescription, "updateDescription");

            lock (_lock)
            {
                UpdateDescription update = Find(updateDescription);
                if (update != null)
                {
                    update.JobId = jobId;
                    update.TransactionId = transactionId;
                    update.Address = updateDescription.Address;
                    update.DownloadRunning = true;
                    SaveState();
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public override bool AlreadyDownloaded(UpdateDescription update)
        {
            lock (_lock)
            {
                return _downloadStates.IsAlreadyDownloaded(update);
            }
        }

        public override bool AlreadyExist(UpdateDescription update)
        {
            lock (_lock)
            {
                return _downloadStates.AlreadyExist(update);
            }
        }

        /// <summary>
        /// Takes no lock itself. Callers inside this class already hold _lock.
        /// </summary>
        public override UpdateDescription Find(Guid jobId)
        {
            // Job ids are compared through GuidHelper.IsEqual.
            IEnumerable<UpdateDescription> results = _downloadStates.UpdateDownloads.Cast<UpdateDescription>().Where(update => GuidHelper.IsEqual(update.JobId, jobId));

            // When several entries share a job id, for example after AddJob was called twice with
            // the same id, the earliest in list order is returned.
            if (results.Any())
                return results.First();

            return null;
        }

        /// <summary>
        /// Only FileName and Hash of the argument are read, both compared case-sensitively with
        /// ordinal rules; the first match in list order wins.
        /// </summary>
        public override UpdateDescription Find(UpdateDescription partialUpdateDescription)
        {
            IEnumerable<UpdateDescription> results = _downloadStates.UpdateDownloads.Cast<UpdateDescription>().Where(update => String.Equals(update.FileName, partialUpdateDescription.FileName, StringComparison.Ordinal) &&
            String.Equals(update.Hash, partialUpdateDescription.Hash, StringComparison.Ordinal));

            if (results.Any())
                return results.First();

            return null;
        }

        public override bool IsDownloading(UpdateDescription update)
        {
            lock (_lock)
            {
                return _downloadStates.IsDownloading(update);
            }
        }

        private void LoadState()
        {
            _downloadStates.Load(DownloadStateFileName);
        }

        /// <summary>
        /// Rewrites the whole state to state.xml; each caller in this class holds _lock while
        /// calling it.
        /// </summary>
        internal void SaveState()
        {
            _downloadStates.Save(DownloadStateFileName);
        }

        /// <summary>
        /// Reads UpdaterParameters.xml on every call, with no cache and no lock.
        /// </summary>
        public UpdaterParametersItem Find(String applicationName, String applicationPath)
        {
            UpdaterParameters updaterParameters = new UpdaterParameters(UpdaterParametersFileName);
            updaterParameters.Load();
            return updaterParameters.Find(applicationName, applicationPath);
        }

        public override IEnumerable<UpdateDescription> AllRunningDownloads
        {
            get
            {
                // Returned straight from DownloadStates without taking _lock.
                return _downloadStates.AllRunningDownloads;
            }
        }

        public override IEnumerable<UpdateDescription> AllDownloads
        {
            get
            {
                // Exposes the stored list itself, again without _lock.
                return _downloadStates.UpdateDownloads;
            }
        }
    }
}
