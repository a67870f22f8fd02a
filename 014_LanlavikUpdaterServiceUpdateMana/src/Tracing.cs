/*
 * Builds telemetry metrics and events about downloads, patch application and installation results,
 * then sends them through the Trace facade. The Configure methods fill a TraceEventParameters that
 * SendPatchTelemetryToAppInsights sends. SendInstallationResultTelemetry builds its own parameters
 * and, after sending, appends a marker line to the setup log. Before every send, the listener's
 * static trace level is set through reflection. Events also carry a per-machine GUID, read from or
 * written to the registry.
 */
using Lanlavik.Data.Deployment;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.UpdaterService.UpdateManager.Data;
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;

namespace Lanlavik.UpdaterService.UpdateManager
{

    /// <summary>
    /// Sends telemetry through the Lanlavik tracing layer. Every send first forces the trace level
    /// on the listener.
    /// </summary>
    internal static class Tracing
    {
        /// <summary>
        /// The metric name is the fixed prefix plus metricName, so a metricName of "Duration" is
        /// tracked as Tools.Deployment.BitsManager.Duration; the job id, file name and application
        /// name go along as dimensions.
        /// </summary>
        public static void TrackDownloadDuration(double downloadDuration, Guid jobId, string fileName, string applicationName, string metricName)
        {
            SendMetricToAppInsights("Tools.Deployment.BitsManager." + metricName, downloadDuration, new TraceMetricParameters
            {
                Namespace = "Tools.Deployment",
                Dimensions = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"JobId", jobId.ToString()},
                    {"InternalFileName",fileName},
                    {"ApplicationName",applicationName},
                }
            });
        }

        /// <summary>
        /// The level is forced on every call rather than once, so the value in force when
        /// TrackMetric runs is always the one set here.
        /// </summary>
        private static void SendMetricToAppInsights(string traceMetricName, double traceMetricValue, TraceMetricParameters traceMetricParams = null)
        {
            EnsureCurrentTraceLevelIsAvailable();
            Trace.TrackMetric(traceMetricName, traceMetricValue, traceMetricParams);
        }


        public static void SendPatchTelemetryToAppInsights(TraceEventParameters eventParameters)
        {
            EnsureCurrentTraceLevelIsAvailable();
            Trace.TrackEvent("PatchApplication", eventParameters);
        }

        /// <summary>
        /// The event is named Installation.Success or Installation.Error from log.IsSuccess; the
        /// log is marked only after TrackEvent returns, so an exception while tracking leaves it
        /// unmarked.
        /// </summary>
        private static void SendInstallationTelemetryToAppInsights(SetupLogDescription log, TraceEventParameters parameters)
        {
            EnsureCurrentTraceLevelIsAvailable();
            Trace.TrackEvent("Installation." + (log.IsSuccess ? "Success" : "Error"), parameters);
            MarkAsSent(log);
        }

        /// <summary>
        /// application, eventParameters and relevantLog are used without null checks.
        /// UpdateServiceVersion becomes the literal text "null" when no version is found for the
        /// current layer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static void ConfigureCommonEventParameters(UpdaterParametersItem application, TraceEventParameters eventParameters, PatchErrorItem relevantLog)
        {
            eventParameters.SetProperty("ApplicationName", application.ApplicationName);
            // The last model id is taken; an empty list gives an empty string.
            eventParameters.SetProperty("ModelId", application.ModelIds.LastOrDefault() ?? string.Empty);
            eventParameters.SetProperty("UpdateServiceVersion", LayerDescription.GetVersionForCurrentLayer()?.ToString() ?? "null");
            eventParameters.SetProperty("UID", GetOrCreateUniqueId().ToString());
            eventParameters.SetProperty("user_AccountId", application.ClientIds.LastOrDefault() ?? string.Empty);
            // The maximum revision is formatted with the invariant culture, so the text does not
            // change with the machine's locale.
            eventParameters.SetProperty("Revision", UpdateDownloaderHelper.MaxRevision(relevantLog).ToString(CultureInfo.InvariantCulture));
        }

        public static void ConfigureSuccessEventParameters(TraceEventParameters eventParameters, PatchErrorItem relevantLog)
        {
            // Values are coalesced so that no property is null. AdditionalMessage is still set, to
            // an empty string, so success and error events carry the same property names.
            eventParameters.SetProperty("Message", relevantLog.Message ?? string.Empty);
            eventParameters.SetProperty("MessageId", relevantLog.MessageId ?? string.Empty);
            eventParameters.SetProperty("Result", "Success");
            eventParameters.SetProperty("TimeStamp", FormatTimeStamp(relevantLog.TimeStamp) ?? string.Empty);
            eventParameters.SetProperty("ProjectVersion", relevantLog.ApplicationVersion.ToString() ?? string.Empty);
            eventParameters.SetProperty("ScheduledInstallation", relevantLog.IsScheduledInstallation.ToString() ?? string.Empty);
            eventParameters.SetProperty("AdditionalMessage", "");
        }

        /// <summary>
        /// logGroup is keyed by an (int, bool) pair, and its other entries go into
        /// AdditionalMessage. Unlike the success variant, nothing here is coalesced, so a null
        /// Message or MessageId is passed on as is.
        /// </summary>
        public static void ConfigureErrorEventParameters(System.Linq.IGrouping<(int, bool), PatchErrorItem> logGroup,
                                                         TraceEventParameters eventParameters, PatchErrorItem relevantLog)
        {
            eventParameters.SetProperty("Message", relevantLog.Message);
            eventParameters.SetProperty("MessageId", relevantLog.MessageId);
            eventParameters.SetProperty("Result", "Error");
            eventParameters.SetProperty("TimeStamp", FormatTimeStamp(relevantLog.TimeStamp));
            eventParameters.SetProperty("ProjectVersion", relevantLog.ApplicationVersion.ToString());
            eventParameters.SetProperty("ScheduledInstallation", relevantLog.IsScheduledInstallation.ToString());

            StringBuilder message = new StringBuilder("Informations complémentaires (Ces erreurs ne sont pas forcement liées à l'erreur initiale et peuvent n'être que des messages de diagnostic)" + Environment.NewLine);

            // A group of one entry gets the fixed "no additional information" text. In a larger
            // group, every entry for which Equals with relevantLog is false is added with its
            // timestamp, error type, id and message over several lines. Count() enumerates the
            // group once before the loop enumerates it again.
            if (logGroup.Count() > 1)
            {
                foreach (var log in logGroup)
                {
                    if (!log.Equals(relevantLog))
                    {
                        _ = message.AppendLine(FormatTimeStamp(log.TimeStamp) + " | Type:" + log.ErrorType.ToString() + ": " + Environment.NewLine + " ID : " + log.MessageId + " " + Environment.NewLine + " Message : " + log.Message + " " + Environment.NewLine);
                    }
                }
            }
            else
            {
                _ = message.Append("Pas d'information complémentaires.");
            }

            eventParameters.SetProperty("AdditionalMessage", message.ToString());
        }

        /// <summary>
        /// Built from scratch rather than through the Configure methods. TestTrace names this
        /// method, and user_AccountId uses Any and Last, which gives an empty string for an empty
        /// ClientIds list.
        /// </summary>
        public static void SendInstallationResultTelemetry(UpdaterParametersItem application, SetupLogDescription log)
        {
            var parameters = new TraceEventParameters();
            parameters.SetProperty("TimeStamp", FormatTimeStamp(log.TimeStamp));
            parameters.SetProperty("ApplicationName", application.ApplicationName);
            parameters.SetProperty("ProjectVersion", log.Version.ToString());
            parameters.SetProperty("ModelId", application.ModelIds.LastOrDefault() ?? string.Empty);
            parameters.SetProperty("UpdateServiceVersion", LayerDescription.GetVersionForCurrentLayer()?.ToString() ?? "null");
            parameters.SetProperty("Error", log.ErrorMessage);
            parameters.SetProperty("UID", GetOrCreateUniqueId().ToString());
            parameters.SetProperty("AutoInstallation", log.IsAutomatedInstall.ToString());
            parameters.SetProperty("TestTrace", "SendInstallationResultTelemetry");
            parameters.SetProperty("user_AccountId", application.ClientIds.Any() ? application.ClientIds.Last() : string.Empty);

            SendInstallationTelemetryToAppInsights(log, parameters);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.DateTime.ToString")]
        private static void MarkAsSent(SetupLogDescription log)
        {
            // AppendText creates the file at LogPath when it does not exist. The marker uses
            // DateTime.Now with the current culture, so its format follows the machine's locale.
            FileInfo fi = new FileInfo(log.LogPath);

            // Met un marqueur dans le fichier pour dire que l'envoi a déjà été fait.
            StreamWriter sr = fi.AppendText();
            sr.WriteLine("Telemetry Sent : " + DateTime.Now.ToString());
            sr.Close();
        }

        /// <summary>
        /// The listener is found by assembly and type name at run time, so the assembly must load
        /// and contain that type with a CurrentTraceLevel property; otherwise every send fails
        /// here. Passing null as the target to SetValue means the property is static.
        /// </summary>
        private static void EnsureCurrentTraceLevelIsAvailable()
        {
            // Petit passage en réflexion pour éviter les dépendances. The listener is in the core
            // assembly, named Lanlavik in this build.
            var iwAssembly = Assembly.Load("Lanlavik");
            var appInsightTracerType = iwAssembly.GetType("Lanlavik.Diagnostics.Tracing.AppInsightsTraceListener");
            var traceLevelProp = appInsightTracerType.GetProperty("CurrentTraceLevel");
            traceLevelProp.SetValue(null, 1);
        }

        /// <summary>
        /// Converts to UTC and formats with the round-trip "O" pattern under the invariant culture,
        /// so timestamps end in Z and compare the same across machines.
        /// </summary>
        private static string FormatTimeStamp(DateTime dateTime) => dateTime.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture);

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static Guid GetOrCreateUniqueId()
        {
            // machineId stays Guid.Empty until a value is read or created; Guid.Empty is returned
            // if both attempts below fail.
            Guid machineId = Guid.Empty;
            try
            {
                // Opening the key writable needs write access to HKLM; without it a
                // SecurityException is thrown and caught by the first handler.
                RegistryKey id = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Lanlavik", true);
                if (id == null)
                {
                    // Cette clef devrait être établie par le provider lors de son installation ou patch,
                    // voir CommonProvider.SetTelemetryId.
                    id = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\Lanlavik", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                // When no Id value exists, a new GUID is generated and stored as text, so later
                // calls read the same id back.
                var idValue = id.GetValue("Id");
                if (idValue == null)
                {
                    Guid newId = Guid.NewGuid();
                    machineId = newId;
                    id.SetValue("Id", newId.ToString());
                }
                else
                {
                    // A stored value that is not a GUID makes Guid.Parse throw FormatException;
                    // the general catch logs it, and the fallback below is tried because machineId
                    // is still Guid.Empty.
                    machineId = Guid.Parse(idValue.ToString());
                }
            }
            catch (SecurityException e)
            {
                Trace.WriteLine("Erreur d'accès lors de l'établissement d'un ID de machine, les envois seront réalisé sans. Erreur : " + e + ".", TraceLevel.Warning);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Erreur de l'établissement ou de l'acquisition d'un ID de machine, les envois seront réalisé sans. Erreur : " + e.ToString(), TraceLevel.Warning);
            }
            // Solution de dernier recours pour setuper une machine.
            try
            {
                // Second attempt, reached whenever the first left machineId at Guid.Empty, whether
                // it threw or not.
                if (GuidHelper.IsEqual(machineId, Guid.Empty))
                {
                    // The key's unnamed default value is read without write access. A missing key
                    // makes OpenSubKey return null, so the chained call throws, and the general
                    // catch logs it.
                    machineId = Guid.Parse(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\CLSID\{FAC6A54D-9AC1-4144-99C6-556287A8DBD6}\InprocServer32", false).GetValue("").ToString());
                }
            }
            catch (SecurityException e)
            {
                Trace.WriteLine("Erreur d'accès lors de l'établissement d'un ID de machine, les envois seront réalisé sans. Erreur : " + e + ".", TraceLevel.Warning);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Erreur de l'établissement ou de l'acquisition d'un ID de machine, les envois seront réalisé sans. Erreur : " + e.ToString(), TraceLevel.Warning);
            }
            return machineId;
        }

    }

}
