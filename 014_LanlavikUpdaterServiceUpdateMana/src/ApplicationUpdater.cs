using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.UpdateManager
{
    /// <summary>
    /// The update manager. Every minute it reads the applications registered in UpdaterParameters.xml
    /// and, for each one whose downloads are enabled, schedules the download of its updates
    /// UpdatePeriodicity minutes after the previous one (rescheduled when the periodicity changes),
    /// then runs its owner's repository work. A download goes from the update's address to Updater\Temp,
    /// then with its .sha1 to Downloaded; its job is kept in state.xml, and a failure is notified to
    /// the central server.
    /// </summary>
    public sealed class ApplicationUpdater : IDisposable
    {
        private static readonly TimeSpan _checkPeriod = TimeSpan.FromMinutes(1);
        private readonly UpdaterRepositoryFolder _repository;
        private readonly IsaUpdatesListProvider _updatesListProvider;
        private readonly Action _repositoryWork;
        private readonly Dictionary<string, ApplicationUpdaterTasks> _applicationsTasks = new Dictionary<string, ApplicationUpdaterTasks>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private Task _work;

        public ApplicationUpdater(UpdaterRepositoryFolder repository, Action repositoryWork)
        {
            Requires.NotNull(repository, "repository");
            _repository = repository;
            _repositoryWork = repositoryWork;
            _updatesListProvider = new IsaUpdatesListProvider { ApplicationsToUpdateFileName = repository.UpdaterParametersFileName, Log = repository.Log };
        }

        /// <summary>
        /// Starts the periodic pass on the thread pool, its first run at once. The downloads that a
        /// stop interrupted are set in error, to be downloaded again.
        /// </summary>
        public void Start()
        {
            foreach (UpdateDescription download in _repository.AllRunningDownloads.ToList())
            {
                _repository.SetDownloadError(download.JobId, "Téléchargement interrompu par l'arrêt du service.");
            }
            _work = Task.Run(() => PeriodicTask.Run(ScheduleDownloads, _checkPeriod, (e, name) => _repository.Log("Erreur de la tâche {0} : {1}", name, e), "Gestionnaire de mises à jour", _cancellation.Token));
        }

        /// <summary>
        /// Stops the periodic pass and the scheduled downloads that have not started, ends the running
        /// download and waits for the running work to end.
        /// </summary>
        public void Dispose()
        {
            _cancellation.Cancel();
            var running = new List<Task> { _work };
            lock (_applicationsTasks)
            {
                foreach (ApplicationUpdaterTasks tasks in _applicationsTasks.Values)
                {
                    tasks.DownloadTaskTokenSource?.Cancel();
                    running.Add(tasks.DownloadTask);
                }
            }
            Task.WhenAll(running.Where(task => task != null)).ContinueWith(task => { }).Wait();
        }

        private void ScheduleDownloads()
        {
            var parameters = new UpdaterParameters(_repository.UpdaterParametersFileName);
            parameters.Load();
            lock (_applicationsTasks)
            {
                foreach (UpdaterParametersItem application in parameters.RegisteredApplications)
                {
                    ApplicationUpdaterTasks tasks;
                    bool isKnown = _applicationsTasks.TryGetValue(application.ApplicationPath, out tasks);
                    if (!application.DownloadEnabled || _cancellation.IsCancellationRequested)
                    {
                        // A download still waiting for its delay is cancelled.
                        tasks?.DownloadTaskTokenSource?.Cancel();
                        continue;
                    }
                    if (!isKnown)
                    {
                        tasks = new ApplicationUpdaterTasks { ApplicationName = application.ApplicationName, ApplicationPath = application.ApplicationPath };
                        _applicationsTasks.Add(application.ApplicationPath, tasks);
                    }
                    // A download waiting for its delay is kept unless the periodicity changed.
                    if (tasks.DownloadTask == null || tasks.DownloadTask.IsCompleted || tasks.UpdatePeriodicity != application.UpdatePeriodicity)
                    {
                        tasks.UpdatePeriodicity = application.UpdatePeriodicity;
                        ApplicationUpdaterTasks.CreateOrRescheduleTask(ref tasks.DownloadTask, ref tasks.DownloadTaskTokenSource,
                            applicationInfos => TimeSpan.FromMinutes(applicationInfos.UpdatePeriodicity), Download, application, "Téléchargement");
                    }
                }
            }
            _repositoryWork?.Invoke();
        }

        private void Download(string applicationName, string applicationPath)
        {
            foreach (UpdateDescription update in _updatesListProvider.GetUpdates(applicationName, applicationPath))
            {
                if (_repository.AlreadyDownloaded(update) || _repository.IsDownloading(update) || _cancellation.IsCancellationRequested)
                {
                    continue;
                }
                Guid jobId = Guid.NewGuid();
                if (_repository.AlreadyExist(update))
                {
                    _repository.SetUrlJobAndTransactionIds(update, jobId, update.TransactionId);
                }
                else
                {
                    _repository.AddJob(jobId, update);
                }
                Stopwatch duration = Stopwatch.StartNew();
                try
                {
                    using (var client = new WebClient())
                    {
                        // A stop cancels the download, even one that starts as it stops; its job stays running
                        // in state.xml, set in error at the next start.
                        Task download = client.DownloadFileTaskAsync(update.Address, _repository.GetFullDownloadPath(update.FileName));
                        using (_cancellation.Token.Register(client.CancelAsync))
                        {
                            download.GetAwaiter().GetResult();
                        }
                    }
                    _repository.Complete(update.FileName, update.Hash);
                    _repository.SetDownloadComplete(jobId);
                }
                catch (Exception e) when ((e is WebException || e is IOException) && !_cancellation.IsCancellationRequested)
                {
                    _repository.SetDownloadError(jobId, e.Message);
                    _updatesListProvider.Notify(update.TransactionId, new SimpleBusinessResult { ErrorId = e.HResult, ErrorMessage = e.ToString() });
                    continue;
                }
                Tracing.TrackDownloadDuration(duration.Elapsed.TotalSeconds, jobId, update.FileName, applicationName, "DownloadDuration");
            }
        }
    }
}
