/*
 * Holds the task handles and cancellation sources for one application's download, patch-install
 * and parameter-install jobs, with two static helpers that schedule a job again. Each helper
 * cancels a job that has not started yet, installs a new CancellationTokenSource and writes the
 * new task back through ref parameters, so the caller's variables point at the latest job.
 * CreateOrRescheduleTask runs the action after a delay computed from the application's settings.
 * RescheduledAndChainTasks runs it five minutes after another task ends.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Lanlavik.Diagnostics;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    internal class ApplicationUpdaterTasks
    {
        /// <summary>
        /// Action run when a job fires; both helpers pass it the item's ApplicationName and
        /// ApplicationPath.
        /// </summary>
        internal delegate void ActionToSchedule(string applicationName, string applicationPath);
        /// <summary>
        /// Returns the wait before the action runs. Task.Delay throws ArgumentOutOfRangeException
        /// for a negative value other than minus one millisecond, and that exception ends in the
        /// catch block.
        /// </summary>
        internal delegate TimeSpan GetDelayMethod(UpdaterParametersItem applicationInfos);

        /// <summary>
        /// Minutes between the end of the followed task and the chained action; 5 becomes 5 * 60 *
        /// 1000 = 300000 ms.
        /// </summary>
        private const int _chainedTaskDelay = 5;
        internal Task DownloadTask;
        internal CancellationTokenSource DownloadTaskTokenSource;

        /// <summary>
        /// Periodicité en minutes.
        /// </summary>
        internal int UpdatePeriodicity;

        internal Task PatchInstallTask;
        internal CancellationTokenSource PatchInstallTaskTokenSource;

        internal Task ParamInstallTask;
        internal CancellationTokenSource ParamInstallTaskTokenSource;

        internal string ApplicationName { get; set; }
        internal string ApplicationPath { get; set; }

        /// <summary>
        /// A job that is still waiting is cancelled. A job that is already running is only logged
        /// and keeps running while the new job takes its place in the variable.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2004:RemoveCallsToGCKeepAlive")]
        internal static void CreateOrRescheduleTask(ref Task applicationTasksToRescheudle, ref CancellationTokenSource taskSourceToken,
            GetDelayMethod timeToUpdateMethod, ActionToSchedule methodToSchedule, UpdaterParametersItem applicationInfos, string taskName)
        {

            try
            {
                System.TimeSpan delay;
                using (new DeadlockTimeout(30, "Re/Programmation de la tâche ."))
                {
                    if (applicationTasksToRescheudle != null)
                    {
                        // A ContinueWith task stays WaitingForActivation until its delay ends, so
                        // this case means the action has not started; cancelling the token then
                        // stops it from ever running.
                        if (applicationTasksToRescheudle.Status == TaskStatus.WaitingToRun || applicationTasksToRescheudle.Status == TaskStatus.WaitingForActivation)
                        {
                            Diagnostics.Trace.WriteLine(
                                $"{Thread.CurrentThread.ManagedThreadId} : Annulation de la tâche en cours d'execution.", Diagnostics.TraceLevel.Info);
                            taskSourceToken.Cancel();
                        }
                        else if (applicationTasksToRescheudle.Status == TaskStatus.Running)
                        {
                            Diagnostics.Trace.WriteLine(
                                $"{Thread.CurrentThread.ManagedThreadId} : Taches à reprogrammer en cours d'execution.", Diagnostics.TraceLevel.Info);
                        }
                    }

                    // The old source is disposed and replaced even when the previous job is
                    // running, so each job gets its own token.
                    taskSourceToken?.Dispose();
                    taskSourceToken = new CancellationTokenSource();

                    delay = timeToUpdateMethod(applicationInfos);
                    // The token is given to the continuation, not to Task.Delay, so cancelling
                    // skips the action while the timer runs out on its own.
                    applicationTasksToRescheudle = Task.Delay(delay).ContinueWith(
                        delegate
                        {
                            methodToSchedule(applicationInfos.ApplicationName, applicationInfos.ApplicationPath);
                        }, taskSourceToken.Token);
                    GC.KeepAlive(applicationTasksToRescheudle);
                    // A cancelled job has no exception, so only a failing action is logged here.
                    applicationTasksToRescheudle.ContinueWith(delegate (Task task)
                    {
                        if (task.IsFaulted || task.Exception != null)
                        {
                            Trace.WriteLine($"{Thread.CurrentThread?.ManagedThreadId} : Erreur sur une tache : {task.Exception?.GetBaseException().ToString() ?? "Null"}",
                                TraceLevel.Info);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures, including those from the delay method, are logged as critical and
                // rethrown; the task variable keeps its old value if the failure comes before it
                // is assigned.
                Diagnostics.Trace.WriteLine($"{Thread.CurrentThread.ManagedThreadId} : Erreur pendant la replanification de la tâche {taskName} : {ex}", TraceLevel.Critical);
                throw;
            }
        }
        
        [SuppressMessage("Microsoft.Reliability", "CA2004:RemoveCallsToGCKeepAlive")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        internal static void RescheduledAndChainTasks(
            ref Task applicationTasksToRescedule, ref CancellationTokenSource taskSourceToken, ref Task applicationTasksToFollow, ActionToSchedule methodToSchedule, UpdaterParametersItem applicationInfos)
        {
            // Pending jobs are cancelled as in CreateOrRescheduleTask. The switch below does
            // nothing for any other status, and the old source is replaced without being disposed.
            if (applicationTasksToRescedule != null)
            {
                if (applicationTasksToRescedule.Status == TaskStatus.WaitingToRun || applicationTasksToRescedule.Status == TaskStatus.WaitingForActivation)
                {
                    Diagnostics.Trace.WriteLine(
                        $"{System.Environment.CurrentManagedThreadId} : Annulation d'une tache en cours d'execution.", Diagnostics.TraceLevel.Info);
                    taskSourceToken.Cancel();
                }
                else
                {
                    switch (applicationTasksToRescedule.Status)
                    {
                        case TaskStatus.Created:
                            break;
                        case TaskStatus.Running:
                            break;
                        case TaskStatus.Canceled:
                            break;
                        case TaskStatus.WaitingForChildrenToComplete:
                            break;
                        case TaskStatus.RanToCompletion:
                            break;
                        case TaskStatus.Faulted:
                            break;
                    }
                }
            }

            taskSourceToken = new CancellationTokenSource();
            // applicationTasksToFollow must not be null. The first continuation runs however that
            // task ends, and Unwrap yields a task that completes when the five-minute delay does.
            // Only the last step carries the token, so cancelling during the wait prevents the
            // action but not the wait.
            applicationTasksToRescedule = applicationTasksToFollow.ContinueWith(delegate
            {
                return Task.Delay(_chainedTaskDelay * 60 * 1000);
            }).Unwrap().ContinueWith(delegate
            {
                methodToSchedule(applicationInfos.ApplicationName, applicationInfos.ApplicationPath);
            }, taskSourceToken.Token);
            GC.KeepAlive(applicationTasksToRescedule);
            applicationTasksToRescedule.ContinueWith(delegate (Task task)
            {
                if (task.IsFaulted)
                {
                    Trace.WriteLine($"{Thread.CurrentThread?.ManagedThreadId} : Erreur sur la reprogrammation d'une tâche: {task.Exception?.GetBaseException().ToString() ?? "Null"}", TraceLevel.Critical);
                }
            });
        }
    }
}
