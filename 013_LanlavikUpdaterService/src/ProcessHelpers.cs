using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Lanlavik.UpdaterService.UpdateManager.Data;
using Lanlavik.Data;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.ComponentModel;
using System.Threading.Tasks;
using Lanlavik.Diagnostics;
using Lanlavik.UpdaterService.Helpers;

namespace Lanlavik.UpdaterService {
    internal static class ProcessHelpers {
        /// <summary>
        /// Fonction de d'attente de fermeture d'une liste ( de processId ) de process
        /// </summary>
        /// <param name="processToWait"></param>
        /// <param name="timeOutByProcess">timeOut en seconde de l'attente pour une processus de la liste de process </param>
        /// <param name="globalTimeout">timeOut en seconde de l'attente pour la fermeture de tous les process passé en paramètre</param>
        /// <returns></returns>
        internal static bool WaitForClosingProcess(List<Process> processToWait, int timeOutByProcess = 5, int globalTimeout = 10)
        {
            // Starts true and is only ever cleared, so one process still running after its wait
            // makes the whole call report failure.
            var processHaveBeenClosed = true;
            // A single deadline shared by every process; with the defaults, 10 seconds covers the
            // whole list while each process may take up to 5.
            Task delayTask = Task.Delay(globalTimeout * 1000);
            foreach (var process in processToWait)
            {
                // The global limit is checked only between processes, so a wait already under way
                // runs its full per-process time before the loop stops.
                if (delayTask.IsCompleted)//timeOut global atteint
                {
                    processHaveBeenClosed = false;
                    break;
                }
                try
                {
                    if (!process.HasExited)
                    {
                        // WaitForExit returns once the time is up without throwing; Refresh drops
                        // the cached state so the HasExited check below reads it anew.
                        process.WaitForExit(timeOutByProcess * 1000);
                        process.Refresh();
                        if (!process.HasExited)
                        {
                            processHaveBeenClosed = false;
                        }
                    }
                }
                catch (Win32Exception e)
                {
                    // Codes 5 and 299 mean the process could not be read; rather than fail, its
                    // PID is polled until it can no longer be found or the per-process limit runs
                    // out.
                    if (e.NativeErrorCode == 5 || e.NativeErrorCode == 299)
                    {
                        //Cannot read MainModule of a proccess run / Cannot read main module
                        //The process is locked or inaccessible. Retry
                        if (!WaitForUnaccessibleProcessToClose(process.Id, timeOutByProcess))
                        {
                            processHaveBeenClosed = false;
                        }
                    }
                    else
                    {
                        // Any other native error goes to the caller, after which no more processes
                        // in the list are checked.
                        throw;
                    }
                }
                catch (ArgumentNullException)
                {
                    // Rethrown before the ArgumentException catch below, which would otherwise
                    // swallow it because it is the base type.
                    throw;
                }
                catch (ArgumentException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
            return processHaveBeenClosed;
        }

        /// <summary>
        /// Fonction de gestion de fermeture de process inaccessible
        /// </summary>
        /// <param name="processId">identitifant du processus</param>
        /// <param name="timeOut">global timeout en seconde</param>
        /// <returns></returns>
        private static bool WaitForUnaccessibleProcessToClose(int processId, int timeOut)
        {
            // Set at the top of each pass and raised again only when the process is still
            // unreadable, so the loop ends on the first pass that finds it gone or readable.
            var processAreStillRunning = true;
            Task delayTask = Task.Delay(timeOut * 1000);
            do
            {
                // The deadline is only read here, so the loop spins with no pause between lookups
                // until it is reached.
                if (delayTask.IsCompleted)
                {// timeout atteint
                    break;
                }
                processAreStillRunning = false;
                try
                {
                    //le try catch permet de traiter l'exception comme un succès dans le cas où la verification pourrait pas s'effectuer pour une raison inconnue 
                    _ = Process.GetProcessById(processId).MainModule.FileName;
                }
                catch (Win32Exception e)
                {
                    if (e.NativeErrorCode == 5 || e.NativeErrorCode == 299)
                    {
                        //Cannot read MainModule of a proccess run / Cannot read main module
                        // Process termine mais encore en run : nous avons trouver le processus
                        // ou le processus dont on essaye de lire le chemin est encore inaccessible, on continue donc l'attente
                        processAreStillRunning = true;
                    }
                }
                catch (ArgumentException)
                {
                    // Process termine : Nous ne sommes pas pret a terminer le service WindowsUpdater 
                    // (car on ne sait pas si le PID n'a pas été affecté à un autre process )
                }
                catch (InvalidOperationException)
                {
                    // Process termine : Nous ne sommes pas prêt a terminer le service WinodowsUpdater (on ne sait pas si le PID n'a pas été affecté à un autre process )
                }
            } while (processAreStillRunning);
            // When the deadline ends the loop, the value from the last pass is returned, so a
            // process that was still unreadable gives false.
            return !processAreStillRunning;
        }

        /// <summary>
        /// Waits only with the default limits and logs either way; the update goes ahead whether or
        /// not every process closed.
        /// </summary>
        internal static void WaitAppClosing(UpdaterParametersItem appParams)
        {
            string exeName = appParams.BinaryName;
            var applicationPath = Path.Combine(appParams.ApplicationPath, "Client", exeName + ".exe");
            string applicationExe = new FileInfo(applicationPath).FullName;
            // The path is made full so it matches the form GetCurrentProcessList compares against,
            // without case.
            if (WaitForClosingProcess(GetCurrentProcessList(applicationExe, exeName)))
            {
                TraceAggregator.Current.WriteLine("Tous les process utilisant " + applicationExe + " ont été fermés, lancement de la mise à jour.");
            }
            else
            {
                TraceAggregator.Current.WriteLine("Tous les process utilisant " + applicationExe + " n'ont pas été fermés, lancement de la mise à jour.");
            }
        }

       
        /// <summary>
        /// Permet de récupérer la liste des process correspondant à l'application du service
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static List<Process> GetCurrentProcessList(string applicationExe, string binaryName )
        {
            // The first filter keeps only processes whose module path can be read and contains the
            // binary name; the second needs the same full path.
            return
               Process.GetProcesses().Where(proc => { try { return proc.MainModule.FileName.IndexOf(binaryName, StringComparison.OrdinalIgnoreCase) >= 0; } catch { return false; } })
           .Where(proc => string.Equals(new FileInfo(proc.MainModule.FileName).FullName, applicationExe, StringComparison.OrdinalIgnoreCase))
           .ToList();
        }
    }
}
