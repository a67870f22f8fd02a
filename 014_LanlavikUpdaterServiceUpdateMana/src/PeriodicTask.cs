/*
 * Runs an action over and over, waiting a fixed period after each run ends, until the token is
 * cancelled. Exceptions from the action are traced and handed to onErrorCallBack. Exceptions from
 * the callback itself are swallowed, so a failing run never ends the loop. Cancelling during the
 * wait makes the awaited Task.Delay throw, and the returned task ends as cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanlavik.Data;

namespace Lanlavik.UpdaterService.UpdateManager
{
    public static class PeriodicTask
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Valider les arguments de méthodes publiques", Justification = "Suppression de masse")]
        public static async Task Run(Action action, TimeSpan period, Action<Exception, string> onErrorCallBack, String taskName, CancellationToken cancellationToken)
        {
            // The trace name is taskName when it is set, otherwise the action's method name, and
            // "Anonyme" when that is null.
            string name = taskName.IsNotNullOrEmpty() ? taskName : action.Method?.Name ?? "Anonyme";

            // Cancellation is checked only between runs; the action never receives the token, so a
            // run already in progress is not interrupted.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    Diagnostics.Trace.WriteLine(string.Format("{0} : Lancement de la tache {1}", Thread.CurrentThread.ManagedThreadId, name), Diagnostics.TraceLevel.Verbose);

                    // Runs synchronously on the current thread; the loop only yields during the
                    // delay.
                    action();

                    Diagnostics.Trace.WriteLine(string.Format("{0} : Fin de la tache {1}", Thread.CurrentThread.ManagedThreadId, name), Diagnostics.TraceLevel.Verbose);
                }
                catch (Exception e)
                {
                    try
                    {
                        Diagnostics.Trace.WriteLine(string.Format("{0} : Échec de la tache {1},\n Error : {2}", Thread.CurrentThread.ManagedThreadId, name, e), Diagnostics.TraceLevel.Info);
                        // Receives both the exception and the resolved task name.
                        onErrorCallBack(e, name);
                    }
                    catch 
                    {
                        //rien à faire, la tache à éxécuter a générée une erreur, on l'as logguée, on passe à la suite
                    }
                }
                // Skips the wait when cancellation arrived during the action, so the loop exits at
                // once instead of throwing from Task.Delay.
                if (!cancellationToken.IsCancellationRequested)
                {
                    //ne pas mettre de ConfigureAwait ici (cf https://stackoverflow.com/questions/20851502/the-purpose-of-configureawaitfalse)
                    Diagnostics.Trace.WriteLine(string.Format("{0} : Lancement du delay de {1} pour la tache {2}", Thread.CurrentThread.ManagedThreadId, period, name), Diagnostics.TraceLevel.Verbose);
                    // The wait starts after the action ends, so runs are period plus run time
                    // apart: with a 5-minute period and a 1-minute action, a run starts every 6
                    // minutes.
                    await Task.Delay(period, cancellationToken).ConfigureAwait(true);
                    Diagnostics.Trace.WriteLine(string.Format("{0} : Fin du delay de {1} pour la tache {2}", Thread.CurrentThread.ManagedThreadId, period, name), Diagnostics.TraceLevel.Verbose);
                }
            }
        }

        /// <summary>
        /// Without a token the loop can never be stopped through cancellation.
        /// </summary>
        public static Task Run(Action action, TimeSpan period, Action<Exception, string> onErrorCallBack, String taskName)
        {
            return Run(action, period, onErrorCallBack, taskName, CancellationToken.None);
        }
    }
}
