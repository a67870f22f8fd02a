/*
 * Sends installation outcome reports to a remote feedback service, reading what was installed from
 * files next to the service's own folder. NotifyDRI hands the work to a new thread running
 * NotifyInstall, which scans the parent of the executing assembly's folder for setup logs and for
 * a patch descriptor. It builds one InstallationFeedback per unreported setup or patch revision,
 * fills machine and application data through SetCommonValues, and sends it through SendFeedback. A
 * successful send is recorded on disk, in the setup log itself or in a per-folder feedback log, so
 * a later run skips what was already reported and retries what failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Diagnostics;
using System.Globalization;
using Lanlavik.UpdaterService.Helpers;
using Lanlavik.UpdaterService.UpdateManager.Data;
using Lanlavik.IO;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Lanlavik.UpdaterService {
    /// <summary>
    /// Classe de gestion de l'envoi des feedBacks d'installation
    /// </summary>
    internal static class TelemetryHelper {
        private const string InstallationErrorHeader = "InstallationError";
        private const string InstallationSuccessHeader = "InstallationSuccess";
        private const string InstallationModeHeader = "InstallMode";
        /// <summary>
        /// Setup log lines carry their value after the last occurrence of this separator.
        /// </summary>
        private const string SetupLogSeparator = " : ";
        private const string PatchLogFilename = "LayerDescription.xml";
        private const string PatchFeedbackLogFilename = "FeedBackInformation.log";
        /// <summary>
        /// Used both to write a line per reported patch revision and, with its placeholders swapped
        /// for regex fragments, to read those lines back.
        /// </summary>
        private const string PatchLogMessage = "Log for revision {0} Sent : {1}";
        internal static void NotifyDRI(DeploymentProviderInfos infos) {
            Trace.WriteLine("Telemetry : Envoi des logs d'installation au serveur.", TraceLevel.Error);
            // The thread is not marked as background, so it runs to completion even if the caller
            // returns at once. Nothing waits on it, and no exception reaches the caller because
            // NotifyInstall catches everything.
            var loopth = new Thread(() => { NotifyInstall(infos); });
            loopth.Start();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.DateTime.ToString")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static void NotifyInstall(DeploymentProviderInfos applicationInfos) {
            try {
                Trace.WriteLine("-- début envoi des logs DRI", TraceLevel.Info);
                string currentAssemblyPath = PathUtils.GetCurrentAssemblyPath();
                // The search starts from this folder's parent, so setup logs must sit one level
                // above the service binaries.
                DirectoryInfo setupFolder = new DirectoryInfo(currentAssemblyPath);
                // recherche des logs de Setup
                foreach(string fileName in Directory.GetFiles(setupFolder.Parent.FullName)) {
                    Trace.WriteLine("-- vérification du fichier : " + fileName, TraceLevel.Info);
                    // Matches names like install-DDMMYYYY-HHMMSS.log. Groups 1 to 3 hold day,
                    // month and four-digit year, and groups 4 to 6 hold hour, minute and second.
                    // The timestamp built further down depends on this group order.
                    Match m = Regex.Match(fileName, @"install\-([0-9][0-9])([0-9][0-9])([0-9][0-9][0-9][0-9])\-([0-9][0-9])([0-9][0-9])([0-9][0-9])\.log");
                    if(m.Success) {
                        Trace.WriteLine("-- traitement du log : " + fileName, TraceLevel.Info);
                        // A log already holding the marker appended after a successful send is
                        // skipped, so each setup log is reported at most once.
                        if(File.ReadAllLines(fileName, Encoding.Default).Any(line => line.IndexOf("Log Sent : ", StringComparison.CurrentCulture) >= 0)) {
                            Trace.WriteLine("-- log " + fileName + " déjà envoyé à la DRI (pas de traitement)", TraceLevel.Info);
                        }
                        else {
                            InstallationFeedback feedback = new InstallationFeedback();
                            feedback.UpdateType = "Setup";
                            string[] installLog = File.ReadAllLines(fileName, Encoding.Default);
                            // erreurs
                            string errorHeader = installLog.FirstOrDefault(line => line.IndexOf(InstallationErrorHeader, StringComparison.CurrentCulture) >= 0);
                            if(!string.IsNullOrEmpty(errorHeader)) {
                                feedback.IsSuccess = false;
                                // Keeps the text after the last separator, so "InstallationError :
                                // Disk full" gives "Disk full". With no separator, LastIndexOf
                                // returns -1 and the message starts at index 2 of the line.
                                feedback.ErrorMessage = errorHeader.Substring(errorHeader.LastIndexOf(SetupLogSeparator, StringComparison.CurrentCulture) + SetupLogSeparator.Length);
                                Trace.WriteLine("-- log " + fileName + " : install en erreur, à envoyer", TraceLevel.Info);
                            }
                            // succès
                            else if(installLog.Any(line => line.IndexOf(InstallationSuccessHeader, StringComparison.CurrentCulture) >= 0)) {
                                feedback.IsSuccess = true;
                                feedback.ErrorMessage = string.Empty;
                                Trace.WriteLine("-- log " + fileName + " : install réussie, à envoyer", TraceLevel.Info);
                            }
                            // sinon, pas d'envoi
                            else {
                                Trace.WriteLine("-- log " + fileName + " : pas de résultat (succès ou erreur), ce log est ignoré (", TraceLevel.Info);
                                // A log with neither an error nor a success line is not sent and
                                // not marked, so it is checked again on every run.
                                continue;
                            }
                            // Called before InstallationMode and the timestamp are set, so the
                            // values set afterwards are not overwritten by the common ones.
                            SetCommonValues(applicationInfos, feedback);
                            string installationModeLine = installLog.FirstOrDefault(line => line.IndexOf(InstallationModeHeader, StringComparison.CurrentCulture) >= 0);
                            if(!string.IsNullOrEmpty(installationModeLine)) {
                                feedback.InstallationMode = installationModeLine.Substring(installationModeLine.LastIndexOf(SetupLogSeparator, StringComparison.CurrentCulture) + SetupLogSeparator.Length);
                            }
                            // The DateTime constructor takes year, month, day, so the groups are
                            // passed as 3, 2, 1. Out-of-range values throw, and the catch at the
                            // end of the method then stops all remaining processing.
                            feedback.InstallationTimestamp = new DateTime(int.Parse(m.Groups[3].Value, CultureInfo.CurrentCulture),
                                            int.Parse(m.Groups[2].Value, CultureInfo.CurrentCulture),
                                            int.Parse(m.Groups[1].Value, CultureInfo.CurrentCulture),
                                            int.Parse(m.Groups[4].Value, CultureInfo.CurrentCulture),
                                            int.Parse(m.Groups[5].Value, CultureInfo.CurrentCulture),
                                            int.Parse(m.Groups[6].Value, CultureInfo.CurrentCulture)
                            );
                            Trace.WriteLine("-- envoi du log DRI à partir du log d'install " + fileName, TraceLevel.Info);
                            var result = SendFeedback(feedback);
                            if(result.IsSuccess) {
                                FileInfo fileInfo = new FileInfo(fileName);
                                StreamWriter sw = fileInfo.AppendText();
                                // This marker is what the check above looks for on the next run.
                                // It is written only after a successful send, so a failed send is
                                // retried later.
                                sw.WriteLine("Log Sent : " + DateTime.Now.ToString());
                                sw.Close();
                                Trace.WriteLine("-- log " + fileName + " envoyé avec succès", TraceLevel.Info);
                            }
                            else {
                                Trace.WriteLine("-- une erreur s'est produite lors de l'envoi du log " + fileName + SetupLogSeparator + result.ErrorMessage, TraceLevel.Info);
                            }
                        }
                    }
                }
                Trace.WriteLine("-- fin envoi des logs du setup à la DRI", TraceLevel.Info);
                // recherche des logs des patchs install
                DirectoryInfo updaterServiceFolder = new DirectoryInfo(currentAssemblyPath);
                // Only a descriptor directly in the parent folder is found, because GetFiles
                // without a search option does not recurse.
                foreach(string layerDescriptorFileName in Directory.GetFiles(updaterServiceFolder.Parent.FullName, PatchLogFilename)) {
                    FileInfo logFile = new FileInfo(Path.Combine(new FileInfo(layerDescriptorFileName).Directory.FullName, PatchFeedbackLogFilename));

                    if(!File.Exists(logFile.FullName)) {
                        // Creates an empty feedback log the first time, so the read below succeeds
                        // and every revision counts as unreported.
                        File.CreateText(logFile.FullName).Dispose();
                    }
                    string[] logFileLines = File.ReadAllLines(logFile.FullName, Encoding.Default);
                    List<string> patchLogList = new List<string>();
                    foreach(string logLine in logFileLines) {
                        // Produces "Log for revision ([0-9]+) Sent : .*", so group 1 captures the
                        // revision number. A line that does not match gives an empty group value,
                        // which is still added to the list.
                        string regexPattern = string.Format(CultureInfo.CurrentCulture, PatchLogMessage, "([0-9]+)", ".*");
                        Match logFileMatch = Regex.Match(logLine, regexPattern);
                        patchLogList.Add(logFileMatch.Groups[1].Value);
                    }

                    XmlDocument layerDescriptorDocument = new XmlDocument();
                    layerDescriptorDocument.Load(layerDescriptorFileName);
                    string patchNodesXpath = ".//Patch";
                    foreach(XmlNode itemXnode in layerDescriptorDocument.SelectNodes(patchNodesXpath)) {
                        // A Patch node without a Revision attribute throws here, which ends the
                        // whole run through the outer catch.
                        string patchVersion = itemXnode.Attributes["Revision"].Value;

                        // Revisions already present in the feedback log are skipped, and each
                        // remaining one gets its own feedback.
                        if(!patchLogList.Contains(patchVersion)) {
                            InstallationFeedback feedback = new InstallationFeedback();
                            SetCommonValues(applicationInfos, feedback);

                            feedback.UpdateType = "Patch";
                            string layerDescriptorXpath = ".//LayerDescription";
                            // Application name and version come from the descriptor's
                            // LayerDescription node. They replace the name and version
                            // SetCommonValues just set from the deployment infos, which is why the
                            // order of these steps matters.
                            XmlNode layerDescriptorXnode = layerDescriptorDocument.SelectSingleNode(layerDescriptorXpath);

                            feedback.ApplicationName = layerDescriptorXnode.Attributes["Application"].Value;
                            feedback.ApplicationVersion = new Version(layerDescriptorXnode.Attributes["Version"].Value);

                            // si on réussit à télécharger le feedback
                            if(SendFeedback(feedback).IsSuccess) {
                                StreamWriter sw = logFile.AppendText();
                                sw.WriteLine(string.Format(CultureInfo.CurrentCulture, PatchLogMessage, patchVersion, DateTime.Now.ToString(CultureInfo.CurrentCulture)));
                                sw.Close();
                            }
                        }
                    }
                }
            }
            catch(Exception err) {
                // Any failure, in file access, XML parsing or date building, stops scanning the
                // remaining files. The error is only traced.
                Trace.WriteLine("Telemetry : Erreur lors de l'envoie du feedBack d'installation : " + err.ToString(), TraceLevel.Error);
            }
        }

        /// <summary>
        /// Sets the common values of the feedback.
        /// </summary>
        /// <param name="deploymentInfos">The deployment info.</param>
        /// <param name="feedback">The feedback to fill.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Maintenability", "CA1506", Justification = "Suppression de masse")]
        internal static void SetCommonValues(DeploymentProviderInfos deploymentInfos, InstallationFeedback feedback) {
            Requires.NotNull(deploymentInfos, "deploymentInfos");
            Requires.NotNull(feedback, "feedback");
            // The model GUID is read only when exactly one matching file exists. With zero or
            // several matches, ApplicationModel keeps its default.
            string[] xmlFiles = Directory.GetFiles(SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath(), DeploymentConst.AutoInst, SearchOption.TopDirectoryOnly);
            if(xmlFiles.Length == 1) {
                IniDocument autoInstFile = new IniDocument(PathUtils.GetAbsolutePath(xmlFiles.First()));
                string modelGUIDString = autoInstFile.Sections[DeploymentConst.AutoInstModelSection].GetValue(DeploymentConst.AutoInstModelKey);
                // Guid.Parse throws on a malformed value, and this sits outside any try, so the
                // exception goes back to the caller.
                feedback.ApplicationModel = Guid.Parse(modelGUIDString);
            }
            UpdaterParametersItem updaterParams = DeploymentService.GetUpdaterParameters(deploymentInfos.ApplicationInfos.ApplicationName, deploymentInfos.ApplicationInfos.ApplicationPath);
            if(updaterParams != null) {
                // Several client ids are joined with semicolons into one field. A null parameter
                // object leaves ClientId unset.
                feedback.ClientId = string.Join(";", updaterParams.ClientIds);
            }
            // Version.Parse throws if the OS or application version string is not a valid version,
            // and that aborts the caller's feedback.
            feedback.OSVersion = Version.Parse(deploymentInfos.SetupInfos.OSMachine.NumVersion);
            feedback.OSPlatform = deploymentInfos.SetupInfos.OSMachine.Platform.ToString();
            feedback.ServicePack = deploymentInfos.SetupInfos.OSMachine.ServicePack;
            feedback.ApplicationVersion = Version.Parse(deploymentInfos.ApplicationInfos.Version);
            //Get CPU speed
            try {
                // Only the processor with DeviceID CPU0 is queried. WMI reports CurrentClockSpeed
                // in megahertz.
                var processInfo = new ManagementObject("Win32_Processor.DeviceID='CPU0'");
                UInt32 clockSpeed = (UInt32)(processInfo["CurrentClockSpeed"]);
                feedback.CPUFrequency = Convert.ToInt32(clockSpeed);
                var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");
                foreach(ManagementObject queryObj in searcher.Get()) {
                    // TotalPhysicalMemory is in bytes. If several objects were returned, the last
                    // one would win.
                    feedback.PhysicalMemory = Convert.ToInt64(queryObj["TotalPhysicalMemory"], CultureInfo.CurrentCulture);
                }
            }
            catch { }

            feedback.ApplicationName = deploymentInfos.ApplicationInfos.ApplicationName;
            var root = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // Only the folder name of the install root is kept, not its full path.
            feedback.InstallPath = root.Parent.Name;
            feedback.MachineName = Environment.MachineName;

            // Picks the first IPv4 address of the first Ethernet or wireless interface in
            // enumeration order. The inner break leaves the address loop, and the check below
            // leaves the interface loop once an address is found.
            foreach(NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces()) {
                if(netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet) {
                    foreach(UnicastIPAddressInformation ipInfo in netInterface.GetIPProperties().UnicastAddresses) {
                        if(ipInfo.Address.AddressFamily == AddressFamily.InterNetwork) {
                            feedback.NetworkIP = ipInfo.Address.ToString();
                            break;
                        }
                    }
                }
                if(!string.IsNullOrEmpty(feedback.NetworkIP)) {
                    break;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private static SimpleBusinessResult SendFeedback(InstallationFeedback feedback) {
            try {
                return FastUpdateService.SendInstallationFeedback(feedback);
            }
            catch {
                // Exceptions from the service call never reach NotifyInstall. A result with
                // ErrorId 1 is returned instead, and its IsSuccess decides whether the caller
                // records the send.
                return new SimpleBusinessResult { ErrorId = 1 };
            }
        }
    }
}
