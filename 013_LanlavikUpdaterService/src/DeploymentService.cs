/*
 * Answers client applications about update packages and manages their updater settings and
 * installation records. It can report a redirection or the best setup, patch or parameter package,
 * stream a package file, launch a verified setup, and record or list installation results. A
 * package search runs from GetMostRelevantUpdateDescription2 through GetUpdatesOrRedirect, which
 * either returns a redirection or merges local repository packages with a centralized web provider
 * in GetMostRelevantUpdates. Settings and update states are file-backed objects held in lazily
 * created fields. Work on the update-state file is serialized by a lock on its descriptor. A
 * static ApplicationUpdater, started by StartUpdateManager, runs UpdateAndCleanRepository as its
 * callback, which refreshes the repository and then runs CleanRepository.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.IO;
using Lanlavik.ServiceModel;
using Lanlavik.UpdaterService.Data;
using Lanlavik.UpdaterService.Helpers;
using Lanlavik.UpdaterService.Processors;
using Lanlavik.UpdaterService.UpdateManager;
using Lanlavik.UpdaterService.UpdateManager.Data;
using TraceHelper = Lanlavik.UpdaterService.Helpers.TraceHelper;

namespace Lanlavik.UpdaterService
{
    /// <summary>
    /// The per-instance members below (the update-state descriptor and the four processors) are
    /// created lazily for each service instance. Folder paths, updater parameters and the update
    /// manager are static, so every instance and every static helper in this class shares them.
    /// </summary>
    [SuppressMessage("Maintenability", "CA1506", Justification = "Suppression de masse")]
    public class DeploymentService : ServiceBase, IDeploymentServiceV2
    {
        private const string PatchManifestName = "LayerDescription.xml";

        /// <summary>
        /// Read once when the type is initialized. IsDebugModeActivate checks this flag before the
        /// configuration setting, so a true value here turns debug tracing on whatever the
        /// configuration says.
        /// </summary>
        private static readonly bool _isActiveDebugModeRegistry = DebugSetting.IsActiveDebugModeRegistry;
        /// <summary>
        /// Static field initializers run in textual order, so the three folders below are combined
        /// from this root once, at type initialization. Assigning DeploymentRootFolder later does
        /// not update them.
        /// </summary>
        internal static string DeploymentRootFolder = SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath();
        internal static string UpdaterFolder = Path.Combine(DeploymentRootFolder, DeploymentConst.UpdaterFolder);
        internal static string ParamsFolder = Path.Combine(DeploymentRootFolder, DeploymentConst.ParamsFolder);
        /// <summary>
        /// CleanRepository lists the package files (*.dplx) directly in this folder.
        /// </summary>
        internal static string RepositoryFolder = Path.Combine(DeploymentRootFolder, DeploymentConst.RepositoryFolder);
        /// <summary>
        /// Backing caches for the lazily built static properties below. A null value means "not
        /// created yet". For _applicationUpdater, null means the update manager is not running.
        /// </summary>
        private static UpdaterRepositoryFolder _updaterRepositoryFolder = null;
        private static UpdaterParameters _updaterParameters = null;
        private static ApplicationUpdater _applicationUpdater = null;

        /// <summary>
        /// Per-instance lazily created state. The descriptor is not loaded on creation: callers
        /// take its lock and call Load before reading UpdateStates.
        /// </summary>
        private CompleteUpdateStatesDescriptor _completeUpdateStates;
        private IDownloadStatesProcessor _downloadStatesProcessor;
        private ITargetedInstallationsDataProcessor _targetedInstallationsDataProcessor;
        private IPackageInformationProcessor _packageInformationProcessor;
        private IInformationStatesProcessor _informationStatesProcessor;

        public DeploymentService()
        {
        }

        /// <summary>
        /// All repository access in this class goes through this property. That includes refreshing
        /// the index, finding package paths, listing local setups, patches and parameters, and
        /// removing packages.
        /// </summary>
        internal static UpdateProviderFile FileRepository
        {
            get { return UpdateProviderFile.Instance; }
        }

        /// <summary>
        /// Created on first access, with no locking, from the same services parameters directory
        /// that DeploymentRootFolder uses. It supplies the file names of the updater parameters,
        /// the update states and the repository used by the update manager.
        /// </summary>
        internal static UpdaterRepositoryFolder UpdaterRepositoryFolder
        {
            get
            {
                if (_updaterRepositoryFolder == null)
                {
                    _updaterRepositoryFolder = new UpdaterRepositoryFolder(SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath());
                }
                return _updaterRepositoryFolder;
            }
        }

        /// <summary>
        /// Loads the settings file only when the object is first created. Methods that need the
        /// current file content, such as GetUpdaterSettings, UpdateUpdaterSettings,
        /// GetCurrentApplicationInfos and CleanRepository, call Load again themselves. Others, such
        /// as ExecuteUpdate and CheckSetupUpdates, use whatever was last loaded.
        /// </summary>
        internal static UpdaterParameters CurrentUpdaterParameters
        {
            get
            {
                if (_updaterParameters == null)
                {
                    _updaterParameters = new UpdaterParameters(UpdaterRepositoryFolder.UpdaterParametersFileName);
                    _updaterParameters.Load();
                }
                return _updaterParameters;
            }
        }

        /// <summary>
        /// Points at the complete update-states file inside the repository folder.
        /// LogParameterUpdateState and GetAllRegisteredUpdates load and save it while holding
        /// FileIsInUpdateStateLock.
        /// </summary>
        internal CompleteUpdateStatesDescriptor CompleteUpdateStates
        {
            get
            {
                if (_completeUpdateStates == null)
                {
                    _completeUpdateStates = new CompleteUpdateStatesDescriptor(UpdaterRepositoryFolder.CompleteUpdateStatesFileName);
                }
                return _completeUpdateStates;
            }
        }

        /// <summary>
        /// The four processors are created on first use and used together only in
        /// GetAllRegisteredUpdates. That method runs them in a fixed order over the same update
        /// list.
        /// </summary>
        internal IDownloadStatesProcessor DownloadStatesProcessor
        {
            get
            {
                if (_downloadStatesProcessor == null)
                {
                    _downloadStatesProcessor = new DownloadStatesProcessor();
                }
                return _downloadStatesProcessor;
            }
        }

        internal ITargetedInstallationsDataProcessor TargetedInstallationsDataProcessor
        {
            get
            {
                if (_targetedInstallationsDataProcessor == null)
                {
                    _targetedInstallationsDataProcessor = new TargetedInstallationsDataProcessor();
                }
                return _targetedInstallationsDataProcessor;
            }
        }

        internal IPackageInformationProcessor PackageInformationProcessor
        {
            get
            {
                if (_packageInformationProcessor == null)
                {
                    _packageInformationProcessor = new PackageInformationProcessor();
                }
                return _packageInformationProcessor;
            }
        }

        internal IInformationStatesProcessor InformationStatesProcessor
        {
            get
            {
                if (_informationStatesProcessor == null)
                {
                    _informationStatesProcessor = new InformationStatesProcessor();
                }
                return _informationStatesProcessor;
            }
        }

        /// <summary>
        /// True only when CheckSetupStillValid is explicitly set to false. Null gives false and
        /// true gives false. When true, CheckDRI accepts every package without asking the server.
        /// The searches may also fall back to local packages when the web provider reports
        /// connection issues.
        /// </summary>
        internal static bool AllowDisconectedUpdates
        {
            get
            {
                bool? checkSetupStillValid = SetupParameters.Default.Service.CheckSetupStillValid;
                return checkSetupStillValid.HasValue && !checkSetupStillValid.Value;
            }
        }

        /// <summary>
        /// Older contract entry point: forwards to GetMostRelevantUpdateDescription2 with HTTPS
        /// download preference turned off.
        /// </summary>
        public SimpleBusinessResult<SetupDescriptionV1> GetMostRelevantUpdateDescription(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 updateKindFilter)
        {
            return GetMostRelevantUpdateDescription2(infos, updateKindFilter, new GetMostRelevantUpdatesParamsV1 { PreferHttpsDownload = false });
        }

        /// <summary>
        /// Public search entry point. Errors inside the search are returned as business errors by
        /// GetUpdatesOrRedirect. Only exceptions escaping it are logged here and rethrown.
        /// </summary>
        public SimpleBusinessResult<SetupDescriptionV1> GetMostRelevantUpdateDescription2(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 updateKindFilter, GetMostRelevantUpdatesParamsV1 parameters)
        {
            // The trace context uses null-conditional access and "[NULL]" markers, so a call with
            // missing infos still produces a readable trace before any validation happens.
            string traceContext = "Appel à GetMostRelevantUpdateDescription depuis l'application : " + Environment.NewLine
                + " - " + (infos?.ApplicationInfos?.ApplicationName ?? "[NULL]") + Environment.NewLine
                + " - Installée en : " + (infos?.ApplicationInfos?.ApplicationPath ?? "[NULL]") + " " + Environment.NewLine
                + " - Version : " + (infos?.ApplicationInfos?.Version ?? "[NULL]") + " " + Environment.NewLine
                + string.Format("Pour la recherche de {0} {1}", updateKindFilter, Environment.NewLine)
                + "Paramètre \"infos\" : " + TraceHelper.ToJson(infos) + " " + Environment.NewLine
                + "Paramètre \"parameters\" : " + TraceHelper.ToJson(parameters) + " " + Environment.NewLine;

            // Everything written through TraceAggregator.Current until the end of this using block
            // belongs to the context opened here. That includes the nested search methods.
            using (TraceAggregator.InitializeTraceContext(traceContext, TraceLevel.Info))
            {
                var result = new SimpleBusinessResult<SetupDescriptionV1>();
                try
                {
                    SimpleBusinessResult<SetupDescriptionV1> updatesResult = GetUpdatesOrRedirect(infos, updateKindFilter, parameters);
                    result.Value = updatesResult.Value;
                    // On success the result either carries a package or not. A null value or an
                    // empty Guid Id is logged as "no package returned"; any other Id is logged as
                    // the returned package.
                    if (updatesResult.IsSuccess)
                    {
                        if (result.Value == null || Guid.Empty.Equals(result.Value.Id))
                        {
                            TraceAggregator.Current.WriteLine("Aucun paquet retourné");
                        }
                        else
                        {
                            TraceAggregator.Current.WriteLine(string.Format("Paquet retourné : {0}", result.Value.Id));
                        }
                    }
                    else
                    {
                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                        // On failure the value from the inner result has already been copied. Its
                        // error id and message are copied as well, so the caller receives both.
                        result.ErrorMessage = updatesResult.ErrorMessage;
                        result.ErrorId = updatesResult.ErrorId;
                        TraceAggregator.Current.WriteLine(string.Format("Erreur retournée : {0} ({1})", result.ErrorMessage, result.ErrorId));
                    }
                }
                catch (Exception ex)
                {
                    TraceAggregator.Current.WriteLine(ex.ToString());
                    // The exception is logged inside the trace context first and then rethrown
                    // unchanged, so the caller still sees the original failure.
                    throw;
                }
                return result;
            }
        }

        /// <summary>
        /// Streams a package file to a client. Requires.NotNull runs inside the trace context, so a
        /// null param is traced under the "id vide" label before the validation exception leaves.
        /// </summary>
        public SetupStreamResponseV1 GetUpdatePackageByStream(GetSetupParametersV1 param)
        {
            string packageId = param?.Infos?.Id.ToString() ?? "id vide";
            using (TraceAggregator.InitializeTraceContext("Appel à GetUpdatePackageByStream pour " + packageId, TraceLevel.Info))
            {
                Requires.NotNull(param, "param");
                TraceAggregator.Current.WriteLine("Récupération par stream du paquet " + param.Infos.Id.ToString());
                // The V1 description is converted to the internal form, and GetPackageStream opens
                // the file. That FileStream is not disposed here; it travels in the response, so
                // whoever consumes the response is responsible for closing it.
                SetupStreamResponse packageStream = GetPackageStream(new GetSetupParameters { Infos = DeploymentConverter.GetSetupDescription(param.Infos) });
                var response = new SetupStreamResponseV1();
                response.BusinessResult = new SimpleBusinessResult();
                response.Checksum = packageStream.Checksum;
                response.Stream = packageStream.Stream;
                response.Size = packageStream.Size;
                return response;
            }
        }

        /// <summary>
        /// Launches an installation. ExecuteUpdate returns an empty string on success and a message
        /// otherwise, so any non-empty message becomes ErrorId 1 with that text. Exceptions that
        /// ExecuteUpdate does not catch are logged and rethrown.
        /// </summary>
        public SimpleBusinessResult StartUpdate(string applicationName, string applicationPath, Guid updateId, int sid)
        {
            using (TraceAggregator.InitializeTraceContext("Appel à StartUpdate", TraceLevel.Info))
            {
                try
                {
                    string errorMessage = ExecuteUpdate(applicationName, applicationPath, updateId, sid);
                    var result = new SimpleBusinessResult();
                    if (EnumerableHelper.IsNotNullOrEmpty(errorMessage))
                    {
                        result.ErrorId = 1;
                        result.ErrorMessage = errorMessage;
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    TraceAggregator.Current.WriteLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the stored settings for one application. An unknown name/path pair gives a result
        /// whose Value is null, with no error set. Collections are copied element by element into
        /// the contract object, and null collections are skipped.
        /// </summary>
        public SimpleBusinessResult<ApplicationUpdaterSettingsV1> GetUpdaterSettings(string applicationName, string applicationPath)
        {
            using (TraceAggregator.InitializeTraceContext("Appel à GetUpdaterSettings pour récupérer des paramétrages de " + (applicationName ?? "Vide") + " : " + (applicationPath ?? "Vide"), TraceLevel.Warning))
            {
                var result = new SimpleBusinessResult<ApplicationUpdaterSettingsV1>();
                // Reloads the file so that changes saved by other callers since the first load are
                // seen before Find runs.
                CurrentUpdaterParameters.Load();
                UpdaterParametersItem settings = CurrentUpdaterParameters.Find(applicationName, applicationPath);
                if (settings != null)
                {
                    var updaterSettings = new ApplicationUpdaterSettingsV1(applicationName, applicationPath);
                    if (settings.ClientIds != null)
                    {
                        foreach (string clientId in settings.ClientIds)
                        {
                            updaterSettings.ClientIds.Add(clientId);
                        }
                    }
                    if (settings.ModelIds != null)
                    {
                        foreach (string modelId in settings.ModelIds)
                        {
                            updaterSettings.ModelIds.Add(modelId);
                        }
                    }
                    if (settings.NotifyAddresses != null)
                    {
                        foreach (string address in settings.NotifyAddresses)
                        {
                            updaterSettings.NotifyAddresses.Add(address);
                        }
                    }
                    if (settings.LinkedApplications != null)
                    {
                        foreach (KeyValuePair<string, string> linkedApplication in settings.LinkedApplications)
                        {
                            updaterSettings.LinkedApplications.Add(linkedApplication.Key, linkedApplication.Value);
                        }
                    }
                    updaterSettings.IsUsingCentralizedServer = settings.IsUsingCentralizedServer;
                    updaterSettings.BinaryName = settings.BinaryName;
                    updaterSettings.ClientLayerRevision = settings.ClientLayerRevision;
                    updaterSettings.CurrentVersion = settings.CurrentVersion;
                    // The enum is sent as its integer value. UpdateUpdaterSettings casts it back
                    // the same way.
                    updaterSettings.IdentificationKind = (int)settings.IdentificationKind;
                    updaterSettings.DownloadServer = settings.DownloadServer;
                    updaterSettings.IsFah = settings.IsFah;
                    updaterSettings.FrameworkVersion = settings.FrameworkVersion;
                    updaterSettings.DownloadEnabled = settings.DownloadEnabled;
                    updaterSettings.RecommendedUpdates = settings.RecommendedUpdates;
                    // The scheduling fields travel grouped in a separate planning object.
                    // UpdateUpdaterSettings and ApplyLinkedApplicationSettings read them back from
                    // PlanningSettings.
                    updaterSettings.PlanningSettings = new ApplicationUpdaterPlanningSettingsV1
                    {
                        DelayBeforeFirstUpdates = settings.DelayBeforeFirstUpdates,
                        DownloadScheduledTime = settings.DownloadScheduledTime,
                        MustDownloadAtScheduledTime = settings.MustDownloadAtScheduledTime,
                        ParamUpdateIsScheduled = settings.ParamUpdateIsScheduled,
                        ParamUpdateScheduledTime = settings.ParamUpdateScheduledTime,
                        PatchUpdateIsScheduled = settings.PatchUpdateIsScheduled,
                        PatchUpdateScheduledTime = settings.PatchUpdateScheduledTime,
                        UpdatePeriodicity = settings.UpdatePeriodicity
                    };
                    result.Value = updaterSettings;
                }
                return result;
            }
        }

        /// <summary>
        /// Validates first because the trace context string reads ApplicationName and
        /// ApplicationPath. The method always returns an empty successful result. Exceptions from
        /// UpdateUpdaterSettings propagate to the caller.
        /// </summary>
        public SimpleBusinessResult SetUpdaterSettings(ApplicationUpdaterSettingsV1 parameters)
        {
            Requires.NotNull(parameters, "parameters");
            using (TraceAggregator.InitializeTraceContext("Sauvegarde des paramétrages de " + parameters.ApplicationName + " : " + parameters.ApplicationPath, TraceLevel.Warning))
            {
                var result = new SimpleBusinessResult();
                UpdateUpdaterSettings(parameters);
                return result;
            }
        }

        /// <summary>
        /// Lists an application's updates. GetAllRegisteredUpdates refreshes and saves the state
        /// file, and the private overload filters it. When the refresh fails, Value stays null and
        /// the error is passed through. On success, the error fields come from the successful inner
        /// result.
        /// </summary>
        public SimpleBusinessResult<List<ControllableUpdateDescriptionV1>> GetRegisteredUpdates(string applicationName, string applicationPath)
        {
            using (TraceAggregator.InitializeTraceContext("Appel à GetRegisteredUpdates pour récupérer la liste des mises à jour pour l'application " + (applicationName ?? "Vide") + " : " + (applicationPath ?? "Vide"), TraceLevel.Info))
            {
                List<ControllableUpdateDescriptionV1> registeredUpdates = null;
                SimpleBusinessResult<List<ControllableUpdateDescription>> allUpdates = GetAllRegisteredUpdates();
                if (allUpdates.IsSuccess)
                {
                    registeredUpdates = GetRegisteredUpdates(applicationName, applicationPath, allUpdates);
                }
                return new SimpleBusinessResult<List<ControllableUpdateDescriptionV1>>
                {
                    ErrorId = allUpdates.ErrorId,
                    ErrorMessage = allUpdates.ErrorMessage,
                    Value = registeredUpdates
                };
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Gestion BR")]
        public SimpleBusinessResult LogParameterUpdateState(string applicationName, string applicationPath, Guid paramId, bool isSuccess, string errorMessage)
        {
            using (TraceAggregator.InitializeTraceContext("Enregistrement de l'application de " + paramId.ToString() + " sur " + (applicationName ?? "Vide") + " : " + (applicationPath ?? "Vide") + " en " + (isSuccess ? "succès" : "echec"), TraceLevel.Info))
            {
                var result = new SimpleBusinessResult();
                Requires.NotNullOrEmpty(applicationPath, "applicationPath");
                Requires.NotNullOrEmpty(applicationName, "applicationName");
                try
                {
                    // The same lock guards GetAllRegisteredUpdates. The load, modify and save
                    // sequence must all happen inside it so that concurrent calls do not overwrite
                    // each other's changes to the state file.
                    lock (CompleteUpdateStates.FileIsInUpdateStateLock)
                    {
                        CompleteUpdateStates.Load();
                        // Matches on the package id through null-conditional navigation, so
                        // entries without a package description are skipped instead of throwing.
                        ControllableUpdateDescription registeredUpdate = CompleteUpdateStates.UpdateStates.FirstOrDefault(update =>
                            GuidHelper.IsEqual(update?.PackageUpdateDescription?.PackageDescription?.Id, paramId));
                        if (registeredUpdate == null)
                        {
                            bool hadConnectionIssues;
                            // GetUpdatedDescription returns null when the server answers with an
                            // error, and sets hadConnectionIssues only when the call throws. A new
                            // entry is created only when a description came back from a server
                            // that was reachable.
                            PackageUpdate packageUpdate = GetUpdatedDescription(paramId.ToString(), out hadConnectionIssues);
                            if (packageUpdate != null && !hadConnectionIssues)
                            {
                                // The new entry's download state reflects the reported outcome:
                                // Completed on success, Pending on failure. The file id is the
                                // package id, and the entry holds a single installation target for
                                // the calling application.
                                var newUpdate = new ControllableUpdateDescription
                                {
                                    DownloadDescription = new UpdateDescription { FileId = packageUpdate.PackageDescription.Id.Value.ToString() },
                                    PackageUpdateDescription = packageUpdate,
                                    DownloadState = isSuccess ? DownloadState.Completed : DownloadState.Pending,
                                    Installations = new List<TargetedInstallation>
                                    {
                                        new TargetedInstallation
                                        {
                                            Application = new ApplicationDescription(applicationName, applicationPath),
                                            ErrorLogs = new Collection<string>()
                                        }
                                    }
                                };
                                // The installation just built is the only one in the list, so
                                // First takes it and records the outcome on it.
                                TargetedInstallation installation = newUpdate.Installations.First();
                                RecordInstallationResult(installation, isSuccess, errorMessage);
                                CompleteUpdateStates.UpdateStates.Add(newUpdate);
                            }
                            else
                            {
                                // The package is unknown to the server or the server could not be
                                // reached. Nothing is added, and the result carries ErrorId 1
                                // without a message.
                                result.ErrorId = 1;
                            }
                            CompleteUpdateStates.Save();
                        }
                        else
                        {
                            // Name and path are compared case-insensitively. When no installation
                            // of this entry matches the caller, nothing is recorded and no new
                            // installation is added.
                            TargetedInstallation installation = registeredUpdate.Installations.FirstOrDefault(target =>
                                string.Equals(target.Application.ApplicationName, applicationName, StringComparison.OrdinalIgnoreCase)
                                && string.Equals(target.Application.ApplicationPath, applicationPath, StringComparison.OrdinalIgnoreCase));
                            if (installation != null)
                            {
                                RecordInstallationResult(installation, isSuccess, errorMessage);
                            }
                        }
                        CompleteUpdateStates.Save();
                    }
                }
                catch (Exception ex)
                {
                    result.ErrorMessage = ex.ToString();
                    result.ErrorId = 1;
                }
                return result;
            }
        }

        /// <summary>
        /// Failure messages are appended to the installation's error log only when the call failed
        /// and a message was given. The date is local time. The installer is
        /// WindowsIdentity.GetCurrent, which is the identity of the current thread.
        /// </summary>
        private static void RecordInstallationResult(TargetedInstallation installation, bool isSuccess, string errorMessage)
        {
            if (!isSuccess && EnumerableHelper.IsNotNullOrEmpty(errorMessage))
            {
                installation.ErrorLogs.Add(errorMessage);
            }
            installation.InstallationDate = DateTime.Now;
            installation.NameOfInstaller = WindowsIdentity.GetCurrent().Name;
            installation.State = isSuccess ? InstallationState.Installed : InstallationState.Failed;
        }

        /// <summary>
        /// Merges incoming settings into the stored entry, creating it if missing. Lists and linked
        /// applications are replaced only when the input is non-empty, so sending an empty list
        /// cannot clear them. Scalar and scheduling fields are always overwritten. Linked
        /// applications get the scheduling, notification and email fields, and they are created
        /// when missing. Everything is saved once at the end.
        /// </summary>
        private static void UpdateUpdaterSettings(ApplicationUpdaterSettingsV1 parameters)
        {
            string applicationName = parameters.ApplicationName;
            string applicationPath = parameters.ApplicationPath;
            CurrentUpdaterParameters.Load();
            UpdaterParametersItem settings = CurrentUpdaterParameters.Find(applicationName, applicationPath);
            if (settings == null)
            {
                // RegisteredApplications is a Collection, which appends at the end, so Last
                // returns the item just added.
                CurrentUpdaterParameters.RegisteredApplications.Add(new UpdaterParametersItem(applicationName, applicationPath));
                settings = CurrentUpdaterParameters.RegisteredApplications.Last();
            }
            // Example: a call with ClientIds null or empty keeps the stored ids. A call with ["A"]
            // clears the stored ids and leaves ["A"].
            if (parameters.ClientIds != null && parameters.ClientIds.Any())
            {
                settings.ClientIds.Clear();
                foreach (string clientId in parameters.ClientIds)
                {
                    settings.ClientIds.Add(clientId);
                }
            }
            if (parameters.ModelIds != null && parameters.ModelIds.Any())
            {
                settings.ModelIds.Clear();
                foreach (string modelId in parameters.ModelIds)
                {
                    settings.ModelIds.Add(modelId);
                }
            }
            if (parameters.NotifyAddresses != null && parameters.NotifyAddresses.Any())
            {
                settings.NotifyAddresses.Clear();
                foreach (string address in parameters.NotifyAddresses)
                {
                    settings.NotifyAddresses.Add(address);
                }
            }
            settings.EmailSender = parameters.EmailSender;
            settings.IsUsingCentralizedServer = parameters.IsUsingCentralizedServer;
            settings.BinaryName = parameters.BinaryName;
            settings.ClientLayerRevision = parameters.ClientLayerRevision;
            settings.CurrentVersion = parameters.CurrentVersion;
            // The integer from the contract is cast back to the enum without a range check.
            // GetUpdaterSettings sends it with the opposite cast.
            settings.IdentificationKind = (UpdateManager.Data.IdentificationKind)parameters.IdentificationKind;
            settings.DownloadServer = parameters.DownloadServer;
            settings.IsFah = parameters.IsFah;
            settings.FrameworkVersion = parameters.FrameworkVersion;
            settings.DownloadEnabled = parameters.DownloadEnabled;
            settings.RecommendedUpdates = parameters.RecommendedUpdates;
            // PlanningSettings must not be null here or in ApplyLinkedApplicationSettings; both
            // dereference it unconditionally.
            settings.DelayBeforeFirstUpdates = parameters.PlanningSettings.DelayBeforeFirstUpdates;
            settings.DownloadScheduledTime = parameters.PlanningSettings.DownloadScheduledTime;
            settings.MustDownloadAtScheduledTime = parameters.PlanningSettings.MustDownloadAtScheduledTime;
            settings.ParamUpdateIsScheduled = parameters.PlanningSettings.ParamUpdateIsScheduled;
            settings.ParamUpdateScheduledTime = parameters.PlanningSettings.ParamUpdateScheduledTime;
            settings.PatchUpdateIsScheduled = parameters.PlanningSettings.PatchUpdateIsScheduled;
            settings.PatchUpdateScheduledTime = parameters.PlanningSettings.PatchUpdateScheduledTime;
            settings.UpdatePeriodicity = parameters.PlanningSettings.UpdatePeriodicity;
            if (EnumerableHelper.IsNotNullOrEmpty(parameters.LinkedApplications))
            {
                // A fresh dictionary replaces the old one, so links that are missing from the
                // incoming list are dropped from the stored settings.
                settings.LinkedApplications = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> linkedApplication in parameters.LinkedApplications)
                {
                    settings.LinkedApplications.Add(linkedApplication.Key, linkedApplication.Value);
                    // In LinkedApplications the key is the path and the value is the name, while
                    // Find takes the name first. Hence the swapped arguments.
                    UpdaterParametersItem linkedSettings = CurrentUpdaterParameters.Find(linkedApplication.Value, linkedApplication.Key);
                    if (linkedSettings != null)
                    {
                        ApplyLinkedApplicationSettings(linkedSettings, parameters);
                    }
                    else
                    {
                        linkedSettings = new UpdaterParametersItem(linkedApplication.Value, linkedApplication.Key);
                        ApplyLinkedApplicationSettings(linkedSettings, parameters);
                        // Linked applications unknown so far get their own entry, built from the
                        // caller's scheduling settings. It is written to disk with everything else
                        // by the Save below.
                        CurrentUpdaterParameters.RegisteredApplications.Add(linkedSettings);
                    }
                }
            }
            CurrentUpdaterParameters.Save();
        }

        /// <summary>
        /// Copies to a linked application only the fields it shares with the main one: recommended
        /// updates, scheduling, email sender and notification addresses. Its identity, client ids,
        /// model ids, version and server settings are left as they are. Addresses are replaced only
        /// when the input list is non-empty.
        /// </summary>
        private static void ApplyLinkedApplicationSettings(UpdaterParametersItem linkedSettings, ApplicationUpdaterSettingsV1 parameters)
        {
            linkedSettings.RecommendedUpdates = parameters.RecommendedUpdates;
            linkedSettings.DelayBeforeFirstUpdates = parameters.PlanningSettings.DelayBeforeFirstUpdates;
            linkedSettings.DownloadScheduledTime = parameters.PlanningSettings.DownloadScheduledTime;
            linkedSettings.MustDownloadAtScheduledTime = parameters.PlanningSettings.MustDownloadAtScheduledTime;
            linkedSettings.ParamUpdateIsScheduled = parameters.PlanningSettings.ParamUpdateIsScheduled;
            linkedSettings.ParamUpdateScheduledTime = parameters.PlanningSettings.ParamUpdateScheduledTime;
            linkedSettings.PatchUpdateIsScheduled = parameters.PlanningSettings.PatchUpdateIsScheduled;
            linkedSettings.PatchUpdateScheduledTime = parameters.PlanningSettings.PatchUpdateScheduledTime;
            linkedSettings.UpdatePeriodicity = parameters.PlanningSettings.UpdatePeriodicity;
            linkedSettings.EmailSender = parameters.EmailSender;
            if (EnumerableHelper.IsNotNullOrEmpty(parameters.NotifyAddresses))
            {
                linkedSettings.NotifyAddresses.Clear();
                foreach (string address in parameters.NotifyAddresses)
                {
                    linkedSettings.NotifyAddresses.Add(address);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string ExecuteUpdate(string applicationName, string applicationPath, Guid updateId, int sid)
        {
            string errorMessage = string.Empty;
            TraceAggregator.Current.WriteLine("lancement de la mise à jour pour l'application " + applicationName + " / " + applicationPath);
            try
            {
                // The repository index is refreshed first, because CheckSetup later asks this same
                // repository for the package path of updateId.
                FileRepository.UpdateRepository();
                UpdaterParametersItem settings = CurrentUpdaterParameters.Find(applicationName, applicationPath);
                if (settings == null)
                {
                    // An application that has no stored settings gets a message back without any
                    // exception. StartUpdate turns that message into ErrorId 1.
                    return "Impossible de trouver l'application " + applicationName + "/" + applicationPath;
                }
                string paramFolder = InstallationHelpers.LocalizeParamFolder(settings);
                string autoInstPath = InstallationHelpers.LocalizeAutoInst(settings, paramFolder);
                // For applications whose radical is "CO" or "CP", a linked auto-installation file
                // replaces the application's own when one is found. An empty result keeps the
                // original path.
                string radicalApp = LayerDescription.GetRadicalApp(applicationName);
                if (string.Equals(radicalApp, "CO", StringComparison.OrdinalIgnoreCase) || string.Equals(radicalApp, "CP", StringComparison.OrdinalIgnoreCase))
                {
                    string linkedAutoInstPath = InstallationHelpers.LocalizeLinkedAutoInst(settings);
                    if (!string.IsNullOrEmpty(linkedAutoInstPath))
                    {
                        autoInstPath = linkedAutoInstPath;
                    }
                }
                // Two staging folders are tried in order, LastSetup\Temp and then LastSetup2\Temp.
                // setupFolder ends up naming the one whose executable matched the package, and
                // GetSetupOptions is built from that folder.
                string setupFolder = Path.Combine(paramFolder, "LastSetup", "Temp");
                string setupToLaunch;
                string verificationErrors;
                bool isValidSetup = VerifySetupFile(updateId, setupFolder, out setupToLaunch, out verificationErrors);
                if (!isValidSetup)
                {
                    setupFolder = Path.Combine(paramFolder, "LastSetup2", "Temp");
                    string secondVerificationErrors;
                    isValidSetup = VerifySetupFile(updateId, setupFolder, out setupToLaunch, out secondVerificationErrors);
                    if (!isValidSetup)
                    {
                        // Both verification texts are combined into the exception. The catch below
                        // formats it into the returned message.
                        verificationErrors += secondVerificationErrors;
                        throw new InstallationException("Le lancement ne semble pas contenir de mise à jour valide." + Environment.NewLine + verificationErrors);
                    }
                }
                string setupOptions = InstallationHelpers.GetSetupOptions(setupFolder, autoInstPath, settings);
                PROCESS_INFORMATION processInformation;
                // UsHP.exe is started with the verified setup path followed by the options, and
                // sid is passed along to the process start.
                ApplicationUtils.StartProcess("UsHP.exe", setupToLaunch + " " + setupOptions, sid, out processInformation);
            }
            catch (Exception ex)
            {
                // The formatted exception is both traced and returned, so the caller of
                // StartUpdate receives the same text as the log.
                string formattedException = PlainTextTraceListenerHelper.FormatException(ex, new TraceExceptionParameters(null, null, TraceLevel.Info), null);
                TraceAggregator.Current.WriteLine(formattedException);
                errorMessage = formattedException;
            }
            return errorMessage;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool VerifySetupFile(Guid updateId, string setupFolder, out string setupToLaunch, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                setupToLaunch = InstallationHelpers.GetCorrectSetupExecutable(setupFolder);
                return CheckSetup(updateId, setupFolder, setupToLaunch);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToString();
                setupToLaunch = string.Empty;
                return false;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Je le fait si je veut (En vrai aucune raison de ne pas le faire, ce CA ne sachant pas différencié l'agrégation de la composition)")]
        private static bool CheckSetup(Guid updateId, string setupFolder, string setupToLaunch)
        {
            string localHash = null;
            string packageHash = null;
            bool isSame = false;
            try
            {
                using (var setupStream = new FileStream(setupToLaunch, FileMode.Open, FileAccess.Read))
                {
                    localHash = FilesCompare.GenerateHashKey(setupStream);
                }
                // Example: with setupFolder C:\P\LastSetup\Temp and the executable at
                // C:\P\LastSetup\Temp\Disk1\setup.exe, the folder Uri has no trailing slash. The
                // relative Uri is therefore "Temp/Disk1/setup.exe", and cutting at the first '/'
                // leaves "Disk1/setup.exe", the zip entry name. A relative Uri without any '/'
                // makes Substring throw, and the catch below wraps that.
                Uri relativeUri = new Uri(setupFolder).MakeRelativeUri(new Uri(setupToLaunch));
                string entryName = relativeUri.ToString().Substring(relativeUri.OriginalString.IndexOf('/'));
                if (entryName.StartsWith("/", StringComparison.Ordinal))
                {
                    entryName = entryName.TrimStart('/');
                }
                UpdateProviderFile repository = FileRepository;
                var setupDescription = new SetupDescription();
                setupDescription.Id = updateId;
                // The package file is located by updateId alone through the repository. The zip
                // archive is read from a read-only stream, and both are disposed when the check
                // ends.
                using (var packageStream = new FileStream(repository.GetUpdatePath(setupDescription), FileMode.Open, FileAccess.Read))
                {
                    using (var archive = new ZipArchive(packageStream))
                    {
                        ZipArchiveEntry entry = archive.GetEntry(entryName);
                        if (entry != null)
                        {
                            using (Stream entryStream = entry.Open())
                            {
                                packageHash = FilesCompare.GenerateHashKey(entryStream);
                            }
                        }
                    }
                }
                isSame = string.Equals(packageHash, localHash, StringComparison.Ordinal);
            }
            catch (Exception ex)
            {
                throw new InstallationException("Erreur pendant la vérification des fichiers", ex);
            }
            return isSame;
        }

        private static List<ControllableUpdateDescriptionV1> GetRegisteredUpdates(string applicationName, string applicationPath, SimpleBusinessResult<List<ControllableUpdateDescription>> updates)
        {
            int lastLocalBreaking;
            UpdaterParametersItem settings = GetCurrentApplicationInfos(applicationName, applicationPath, out lastLocalBreaking);
            var result = new List<ControllableUpdateDescriptionV1>();
            // Each update is added at most once: the loops break right after Add, so the first
            // installation in list order that matches the caller or a linked application wins.
            var targetedUpdates = new Dictionary<ControllableUpdateDescription, TargetedInstallation>();
            foreach (ControllableUpdateDescription update in updates.Value)
            {
                if (update.PackageUpdateDescription != null)
                {
                    foreach (TargetedInstallation installation in update.Installations)
                    {
                        // A direct match on the caller's own name and path is checked before the
                        // linked applications for each installation.
                        if (string.Equals(installation.Application.ApplicationName, applicationName, StringComparison.OrdinalIgnoreCase)
                            && string.Equals(installation.Application.ApplicationPath, applicationPath, StringComparison.OrdinalIgnoreCase))
                        {
                            targetedUpdates.Add(update, installation);
                            break;
                        }
                        bool isLinkedInstallation = false;
                        if (settings?.LinkedApplications != null)
                        {
                            foreach (KeyValuePair<string, string> linkedApplication in settings.LinkedApplications)
                            {
                                // As elsewhere, a linked application's path is the key and its
                                // name is the value.
                                string linkedPath = linkedApplication.Key;
                                string linkedName = linkedApplication.Value;
                                if (string.Equals(installation.Application.ApplicationName, linkedName, StringComparison.OrdinalIgnoreCase)
                                    && string.Equals(installation.Application.ApplicationPath, linkedPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    isLinkedInstallation = true;
                                    break;
                                }
                            }
                        }
                        if (isLinkedInstallation)
                        {
                            targetedUpdates.Add(update, installation);
                            break;
                        }
                    }
                }
            }
            foreach (KeyValuePair<ControllableUpdateDescription, TargetedInstallation> targetedUpdate in targetedUpdates)
            {
                ControllableUpdateDescription update = targetedUpdate.Key;
                TargetedInstallation installation = targetedUpdate.Value;
                // ErrorMessage shows the download error when the download failed. Otherwise it
                // shows the installation's error logs joined by new lines, which is empty when
                // none were recorded.
                var description = new ControllableUpdateDescriptionV1
                {
                    DownloadDescription = new UpdateDescriptionV2
                    {
                        FileName = update.DownloadDescription.FullPathName,
                        Hash = update.DownloadDescription.Hash,
                        TransactionId = update.DownloadDescription.TransactionId,
                        UpdateId = update.DownloadDescription.FileId,
                        Url = update.DownloadDescription.Address,
                        DownloadEndDate = update.DownloadDescription.DownloadEndDate,
                        DownloadStartDate = update.DownloadDescription.DownloadStartDate,
                        LastErrorMessage = update.DownloadDescription.LastErrorMessage
                    },
                    ErrorMessage = update.DownloadState == DownloadState.Error
                        ? update.DownloadDescription.LastErrorMessage
                        : string.Join(Environment.NewLine, installation.ErrorLogs),
                    InstallationDate = installation.InstallationDate,
                    IsInstalledAutomatically = installation.IsInstalledAutomatically,
                    NameOfInstaller = installation.NameOfInstaller
                };
                if (update.PackageUpdateDescription != null)
                {
                    // The properties are copied into a new dictionary, so adding OriginalFileName
                    // changes only this response and not the stored update description.
                    Dictionary<string, string> properties = update.PackageUpdateDescription.Properties != null
                        ? new Dictionary<string, string>(update.PackageUpdateDescription.Properties)
                        : new Dictionary<string, string>();
                    if (EnumerableHelper.IsNotNullOrEmpty(update.DownloadDescription.FileName))
                    {
                        properties.Add("OriginalFileName", update.DownloadDescription.FileName);
                    }
                    SetupDescriptionV1 setupDescription = DeploymentConverter.GetExternalSetupDescription(update.PackageUpdateDescription.PackageDescription);
                    // The name is taken from the matched installation, so an update found through
                    // a linked application is reported under the linked application's name.
                    setupDescription.ApplictionName = installation.Application.ApplicationName;
                    description.PackageDescription = new PackageUpdateV1
                    {
                        IsValid = update.PackageUpdateDescription.IsValid,
                        PackageDescription = setupDescription,
                        Properties = properties
                    };
                    if (update.PackageUpdateDescription.ExecutionInfos != null)
                    {
                        description.PackageDescription.ExecutionInfos = new PackageExecutionInfosV1
                        {
                            ApplicationDescription = update.PackageUpdateDescription.ExecutionInfos.ApplicationDescription,
                            CommandLine = update.PackageUpdateDescription.ExecutionInfos.CommandLine,
                            Version = update.PackageUpdateDescription.ExecutionInfos.Version
                        };
                    }
                }
                // The contract gets one combined state as an integer, computed from both the
                // download state and this installation's state.
                ControllableUpdateState updateState = ConvertDownloadAndInstallStateToUpdateState(update.DownloadState, installation.State);
                description.UpdateState = (int)updateState;
                result.Add(description);
            }
            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        internal static void Notify(string transactionId, string updaterError, int errorId)
        {
            try
            {
                FastUpdateService.Notify(transactionId, new SimpleBusinessResult { ErrorId = errorId, ErrorMessage = updaterError });
            }
            catch (Exception ex)
            {
                TraceAggregator.Current.WriteLine(string.Format("Une erreur s'est produite pendant la notification d'une erreur à la DSI : {0}", ex));
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Lanlavik.UpdaterService.UpdateManager.DeploymentConverter.AddError<Lanlavik.Deployment.SetupDescriptionV1>(Lanlavik.Data.SimpleBusinessResult<T>,System.Int32,System.String)")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private SimpleBusinessResult<SetupDescriptionV1> GetUpdatesOrRedirect(DeploymentProviderInfosV1 infos, UpdateKindFiltersV1 filters, GetMostRelevantUpdatesParamsV1 parameters)
        {
            var result = new SimpleBusinessResult<SetupDescriptionV1>();
            string fileLocation = SetupParameters.Default.Service.FileLocationServiceDeployment;
            string protocol = string.Empty;
            if (!string.IsNullOrEmpty(fileLocation))
            {
                // A configured value containing no ':' makes IndexOf return -1, and Substring then
                // throws outside any try block, so the exception reaches the public caller.
                protocol = fileLocation.Substring(0, fileLocation.IndexOf(':'));
            }
            else if (File.Exists(".\\DeploymentRedirections.ini"))
            {
                protocol = "ConfigFile";
                fileLocation = ":.\\DeploymentRedirections.ini";
            }
            if (IsDebugMode && !string.IsNullOrEmpty(protocol))
            {
                TraceAggregator.Current.WriteLine("Protocol " + protocol + " : " + fileLocation);
            }
            // Example: "Redirect:\\server\share" is returned as is in
            // FileLocationServiceDeployment. The client receives the full string, prefix included.
            if (string.Equals(protocol, "Redirect", StringComparison.Ordinal))
            {
                result.Value = new SetupDescriptionV1 { FileLocationServiceDeployment = fileLocation };
            }
            else if (string.Equals(protocol, "ConfigFile", StringComparison.Ordinal))
            {
                string redirection = string.Empty;
                // Example: "ConfigFile: C:\cfg\redir.ini" yields "C:\cfg\redir.ini". Only the
                // first ':' is used as the separator, so the drive colon stays in the path.
                string configFile = fileLocation.Substring(fileLocation.IndexOf(':') + 1).Trim();
                if (File.Exists(configFile))
                {
                    TraceAggregator.Current.WriteLine("ConfigFile : " + configFile);
                    var iniDocument = new IniDocument(configFile);
                    string setupCulture = string.Empty;
                    if (infos != null && infos.ApplicationInfos != null)
                    {
                        setupCulture = infos.ApplicationInfos.SetupCulture;
                    }
                    if (IsDebugMode)
                    {
                        TraceAggregator.Current.WriteLine("Initial SetupCulture : " + (string.IsNullOrEmpty(setupCulture) ? "N/A" : setupCulture));
                    }
                    // A caller that gives no culture is looked up as "fr-FR" in the redirection
                    // section.
                    if (string.IsNullOrEmpty(setupCulture))
                    {
                        setupCulture = "fr-FR";
                    }
                    if (IsDebugMode)
                    {
                        TraceAggregator.Current.WriteLine("Calculated SetupCulture : " + setupCulture);
                    }
                    redirection = iniDocument.Sections[DeploymentConst.RedirectionSection].GetValue(setupCulture);
                }
                // When the ini file does not exist, redirection stays empty and the answer is
                // "Redirect:" with no target.
                result.Value = new SetupDescriptionV1 { FileLocationServiceDeployment = "Redirect:" + redirection };
                if (IsDebugMode)
                {
                    TraceAggregator.Current.WriteLine("Calculated Redirection = Redirect:" + redirection);
                }
            }
            else
            {
                try
                {
                    DeploymentProviderInfos internalInfos = DeploymentConverter.GetDeploymentProviderInfos(infos);
                    // A hosted application that gives no base version is answered with "File:"
                    // without searching any repository.
                    if (!VerifyAppContextCoherency(internalInfos))
                    {
                        result.Value = new SetupDescriptionV1 { FileLocationServiceDeployment = "File:" };
                    }
                    else
                    {
                        var relevantUpdates = new List<InternalPackageUpdateInfos>();
                        // Errors from the search itself are only traced. relevantUpdates keeps its
                        // empty list, so the caller gets the "File:" answer and the layer
                        // compatibility check instead of an error.
                        try
                        {
                            relevantUpdates = GetMostRelevantUpdates(internalInfos, filters, parameters);
                        }
                        catch (Exception ex)
                        {
                            TraceAggregator.Current.WriteLine("Erreur lors de l'acquisition du paquet : " + ex.ToString());
                        }
                        // With nothing to offer, the answer is "File:". CheckLayersCompatibility
                        // may still attach a compatibility error to that result.
                        if (relevantUpdates == null || EnumerableHelper.IsEmpty(relevantUpdates))
                        {
                            result.Value = new SetupDescriptionV1 { FileLocationServiceDeployment = "File:" };
                            CheckLayersCompatibility(internalInfos, result);
                        }
                        else
                        {
                            PreparePackagesToSend(infos, result, relevantUpdates);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in conversion or in preparing the packages become error id 0
                    // through DeploymentConverter.AddError, with the full exception text.
                    string error = "Error while acquiring updates : " + Environment.NewLine + ex.ToString();
                    TraceAggregator.Current.WriteLine(error);
                    DeploymentConverter.AddError(result, 0, error);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false only for hosted applications that have no current base version.
        /// GetUpdatesOrRedirect answers those with "File:".
        /// </summary>
        private static bool VerifyAppContextCoherency(DeploymentProviderInfos internalInfos)
        {
            if (internalInfos.ApplicationInfos.IsHosted && string.IsNullOrEmpty(internalInfos.ApplicationInfos.CurrentBaseVersion))
            {
                return false;
            }
            return true;
        }

        private static SetupPackageType PreparePackagesToSend(DeploymentProviderInfosV1 infos, SimpleBusinessResult<SetupDescriptionV1> brResult, List<InternalPackageUpdateInfos> relevantUpdates)
        {
            foreach (InternalPackageUpdateInfos update in relevantUpdates)
            {
                update.FileLocation = ExtrapolateServerLocationForClient(infos, update.FileLocation);
            }
            InternalPackageUpdateInfos firstUpdate = relevantUpdates.FirstOrDefault();
            SetupPackageType packageType = firstUpdate.PackageUpdateInformations.PackageDescription.PackageDataType;
            switch (packageType)
            {
                case SetupPackageType.Setup:
                case SetupPackageType.Parameters:
                    brResult.Value = InternalPackageUpdateInfosHelper.GetExternalSetupDescription(firstUpdate);
                    break;
                case SetupPackageType.Patch:
                case SetupPackageType.Bundle:
                    // The container carries no package of its own: FullSetup false, no OS
                    // versions, platform 0, and the caller's current version. The real packages
                    // are added to PackagesDescriptions below.
                    brResult.Value = new SetupDescriptionV1
                    {
                        FullSetup = false,
                        OSVersions = new Collection<string>(),
                        Platform = 0,
                        PackageDataType = (int)packageType,
                        Version = infos.ApplicationInfos.Version
                    };
                    foreach (InternalPackageUpdateInfos update in relevantUpdates)
                    {
                        brResult.Value.PackagesDescriptions.Add(InternalPackageUpdateInfosHelper.GetExternalSetupDescription(update));
                    }
                    break;
            }
            return packageType;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static UpdateFileLocation ExtrapolateServerLocationForClient(DeploymentProviderInfosV1 infos, UpdateFileLocation fileLocation)
        {
            try
            {
                if (!File.Exists(infos.SetupInfos.LocalConnectionTest) && fileLocation.Protocol == FileTransferProtocol.File)
                {
                    return new UpdateFileLocation { Protocol = FileTransferProtocol.Stream, Address = string.Empty };
                }
            }
            catch (Exception ex)
            {
                TraceAggregator.Current.WriteLine("Erreur lors de la détermination de la localisation relative Client/Déploiement, Fallback du transfert en streaming  : " + ex.ToString());
                return new UpdateFileLocation { Protocol = FileTransferProtocol.Stream, Address = string.Empty };
            }
            return fileLocation;
        }

        /// <summary>
        /// Reads one application's settings into fresh objects, not the shared
        /// CurrentUpdaterParameters cache. If the file cannot be deserialized it is deleted and
        /// null is returned. That same file backs CurrentUpdaterParameters.
        /// </summary>
        internal static UpdaterParametersItem GetUpdaterParameters(string applicationName, string applicationPath)
        {
            var repositoryFolder = new UpdaterRepositoryFolder(SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath());
            var updaterParameters = new UpdaterParameters(repositoryFolder.UpdaterParametersFileName);
            UpdaterParametersItem settings = null;
            try
            {
                updaterParameters.Load();
                settings = updaterParameters.Find(applicationName, applicationPath);
            }
            catch (SerializationException)
            {
                File.Delete(repositoryFolder.UpdaterParametersFileName);
            }
            return settings;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private List<InternalPackageUpdateInfos> GetMostRelevantUpdates(DeploymentProviderInfos infos, UpdateKindFiltersV1 filters, GetMostRelevantUpdatesParamsV1 parameters)
        {
            var relevantUpdates = new List<InternalPackageUpdateInfos>();
            TelemetryHelper.NotifyDRI(infos);
            // Whether the caller uses the centralized server is decided from its settings before
            // the repository is refreshed and before any web provider is created.
            bool isUsingCentralizedWebServer = ExtrapolateIfCallerWantCentralizedUpdates(infos);
            FileRepository.UpdateRepository();
            // One web provider is shared by the three searches and disposed after them. Its
            // HasConnectionIssues flag steers the offline fallbacks in each search.
            using (var webRepository = new UpdateProviderCentralizedServer(CurrentUpdaterParameters, infos, parameters))
            {
                if ((filters & (UpdateKindFiltersV1.Setup | UpdateKindFiltersV1.Patch)) != 0)
                {
                    if ((filters & UpdateKindFiltersV1.Setup) != 0)
                    {
                        CheckSetupUpdates(infos, in relevantUpdates, webRepository, isUsingCentralizedWebServer, parameters);
                    }
                    if (EnumerableHelper.IsEmpty(relevantUpdates) && (filters & UpdateKindFiltersV1.Patch) != 0)
                    {
                        if ((filters & UpdateKindFiltersV1.Setup) != 0)
                        {
                            TraceAggregator.Current.WriteLine(" Pas de paquets d'installation de Setup trouvé, Recherche de patches...");
                        }
                        CheckPatchUpdates(infos, in relevantUpdates, webRepository, isUsingCentralizedWebServer);
                    }
                }
                if (EnumerableHelper.IsEmpty(relevantUpdates) && (filters & UpdateKindFiltersV1.Parameters) != 0)
                {
                    CheckParamsUpdates(infos, in relevantUpdates, webRepository);
                }
            }
            if (IsDebugMode)
            {
                if (relevantUpdates != null)
                {
                    foreach (InternalPackageUpdateInfos update in relevantUpdates)
                    {
                        TraceAggregator.Current.WriteLine("Package available : " + update.PackageUpdateInformations.PackageDescription.Id.ToString());
                    }
                }
                else
                {
                    TraceAggregator.Current.WriteLine("No Package available!");
                }
            }
            return relevantUpdates;
        }

        /// <summary>
        /// Offline with disconnected updates allowed, the local parameter packages are taken as
        /// they are. Otherwise the online list decides which packages are offered. An online
        /// package that is also local keeps its online description but takes the local file
        /// location. Local-only parameter packages are not added in that case.
        /// </summary>
        private static void CheckParamsUpdates(DeploymentProviderInfos infos, in List<InternalPackageUpdateInfos> relevantUpdates, UpdateProviderCentralizedServer webRepository)
        {
            List<InternalPackageUpdateInfos> localParams = FileRepository.GetParamsUpdates(infos);
            var candidateParams = new List<InternalPackageUpdateInfos>();
            if (webRepository.HasConnectionIssues && AllowDisconectedUpdates)
            {
                candidateParams = localParams;
            }
            else
            {
                foreach (InternalPackageUpdateInfos availableOnlineParam in webRepository.GetParamsUpdates())
                {
                    InternalPackageUpdateInfos localParam = localParams.FirstOrDefault(local =>
                        GuidHelper.IsEqual(local.PackageUpdateInformations.PackageDescription.Id, availableOnlineParam.PackageUpdateInformations.PackageDescription.Id));
                    if (localParam != null)
                    {
                        availableOnlineParam.FileLocation = localParam.FileLocation;
                    }
                    candidateParams.Add(availableOnlineParam);
                }
            }
            if (EnumerableHelper.IsNotNullOrEmpty(candidateParams))
            {
                relevantUpdates.AddRange(candidateParams);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private void CheckPatchUpdates(DeploymentProviderInfos infos, in List<InternalPackageUpdateInfos> relevantUpdates, UpdateProviderCentralizedServer webRepository, bool isUsingCentralizedWebServer)
        {
            List<InternalPatchDescription> localPatches = FileRepository.GetPatchUpdates(infos);
            var candidatePatches = new List<InternalPatchDescription>();
            if (webRepository.HasConnectionIssues && AllowDisconectedUpdates)
            {
                candidatePatches = localPatches;
            }
            else
            {
                foreach (InternalPatchDescription availablePatch in webRepository.GetPatchUpdates())
                {
                    // Matching is by patch Id. A local copy replaces the online location, so the
                    // patch is then served from the local repository.
                    InternalPatchDescription localPatch = localPatches.FirstOrDefault(local => GuidHelper.IsEqual(local.Id, availablePatch.Id));
                    if (localPatch != null)
                    {
                        availablePatch.FileLocation = localPatch.FileLocation;
                        candidatePatches.Add(availablePatch);
                    }
                    else if (isUsingCentralizedWebServer)
                    {
                        candidatePatches.Add(availablePatch);
                    }
                }
                foreach (InternalPatchDescription localPatch in localPatches)
                {
                    if (!candidatePatches.Any(patch => GuidHelper.IsEqual(patch.Id, localPatch.Id)) && localPatch.PackageUpdateInformations.IsValid)
                    {
                        candidatePatches.Add(localPatch);
                    }
                }
            }
            // The first attempt uses only patches whose location uses the File protocol, ordered
            // and filtered by GetOrderedCompatiblePatches.
            IEnumerable<InternalPatchDescription> filePatches = candidatePatches.Where(patch => patch.FileLocation.Protocol == FileTransferProtocol.File);
            List<InternalPatchDescription> orderedPatches = GetOrderedCompatiblePatches(infos, filePatches);
            if (IsEnoughToConnectToServices(orderedPatches, infos))
            {
                ExpungeDouble(orderedPatches);
                relevantUpdates.AddRange(orderedPatches);
                return;
            }
            // Second attempt: every candidate for centralized callers, the local patches when
            // disconnected updates are allowed, and nothing otherwise.
            if (isUsingCentralizedWebServer)
            {
                orderedPatches = GetOrderedCompatiblePatches(infos, candidatePatches);
            }
            else if (AllowDisconectedUpdates)
            {
                orderedPatches = GetOrderedCompatiblePatches(infos, localPatches);
            }
            else
            {
                // The list being cleared is the new one returned by GetOrderedCompatiblePatches,
                // so no candidate or repository list is affected.
                orderedPatches.Clear();
            }
            // A non-empty set that still does not reach the server's breaking revision is dropped.
            // An empty list passes through as empty.
            if (orderedPatches.Any() && !IsEnoughToConnectToServices(orderedPatches, infos))
            {
                orderedPatches.Clear();
            }
            ExpungeDouble(orderedPatches);
            relevantUpdates.AddRange(orderedPatches);
        }

        /// <summary>
        /// Removes consecutive duplicates from a list sorted as GetOrderedCompatiblePatches returns
        /// it. For each patch, the key is the larger of its client and service revision and the
        /// larger of its minimum revisions. The loop runs over a ToList copy because removing from
        /// the list being enumerated would throw. -2 marks "no previous patch". Example: keys
        /// (5,3),(5,3),(6,3) keep the first and third.
        /// </summary>
        private static void ExpungeDouble(List<InternalPatchDescription> patches)
        {
            int previousRevision = -2;
            int previousMinRevision = -2;
            foreach (InternalPatchDescription patch in patches.ToList())
            {
                int revision = patch.ClientDescription.Revision > patch.ServiceDescription.Revision ? patch.ClientDescription.Revision : patch.ServiceDescription.Revision;
                int minRevision = patch.ClientDescription.MinRevision > patch.ServiceDescription.MinRevision ? patch.ClientDescription.MinRevision : patch.ServiceDescription.MinRevision;
                if (previousRevision == -2)
                {
                    previousRevision = revision;
                    previousMinRevision = minRevision;
                }
                else if (revision == previousRevision && minRevision == previousMinRevision)
                {
                    patches.Remove(patch);
                }
                else
                {
                    previousRevision = revision;
                    previousMinRevision = minRevision;
                }
            }
        }

        /// <summary>
        /// Checked only when the caller uses remote services or has no service layer; otherwise it
        /// returns true. With no patches, the caller's client revision itself must reach the
        /// server's last breaking revision. Otherwise the highest client revision among the patches
        /// must reach it. Example: server breaking 120 and patch client revisions 115 and 121 gives
        /// true, because 121 &gt;= 120.
        /// </summary>
        private static bool IsEnoughToConnectToServices(List<InternalPatchDescription> availablePatches, DeploymentProviderInfos infos)
        {
            if (infos.SetupInfos.IsUsingRemoteServices || !infos.SetupInfos.ServiceLayer)
            {
                if (EnumerableHelper.IsEmpty(availablePatches))
                {
                    return infos.SetupInfos.ClientLayerRevision >= infos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision;
                }
                return availablePatches.Max(patch => patch.ClientDescription.Revision) >= infos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision;
            }
            return true;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Scope = "member", Target = "Lanlavik.UpdaterService.DbSetupProviderFile.#GetOrderedCompatiblePatches(Lanlavik.Data.Deployment.DeploymentProviderInfos,System.Int32,System.Int32,System.Collections.Generic.List`1<Lanlavik.UpdaterService.DbSetupProviderFile+PatchDescription>)")]
        private static List<InternalPatchDescription> GetOrderedCompatiblePatches(DeploymentProviderInfos deploymentInfos, IEnumerable<InternalPatchDescription> availablePatches)
        {
            TraceAggregator.Current.WriteLine("Nombre de patches récupérés " + availablePatches.Count().ToString());
            var compatiblePatches = new List<InternalPatchDescription>();
            IOrderedEnumerable<InternalPatchDescription> orderedPatches = availablePatches
                .OrderBy(patch => Math.Max(patch.ServiceDescription.Revision, patch.ClientDescription.Revision))
                .ThenBy(patch => Math.Max(patch.ServiceDescription.MinRevision, patch.ClientDescription.MinRevision));
            // -1 means no patch kept yet. It is also the revision value meaning "no package for
            // this layer", so such patches never raise these trackers.
            int lastServiceRevision = -1;
            int lastClientRevision = -1;
            int clientRevision = deploymentInfos.SetupInfos.ClientLayerRevision;
            int serviceRevision = deploymentInfos.SetupInfos.ServiceLayerRevision;
            Guid modeleId = deploymentInfos.SetupInfos.ModeleId;
            int currentLastCompatibilityBreakingServicesRevision = deploymentInfos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision;
            int callingLastCompatibilityBreakingServicesRevision = deploymentInfos.SetupInfos.ClientLastCompatibilityBreakingServicesRevision;
            int patchLastCompatibilityBreakingServicesRevision = 0;
            bool isServiceLayer = deploymentInfos.SetupInfos.ServiceLayer;
            foreach (InternalPatchDescription patch in orderedPatches)
            {
                bool isApplicable = false;
                int clientTargetedRevision = patch.ClientDescription.Revision;
                int clientMinimumRevision = patch.ClientDescription.MinRevision;
                // A client or service revision of -1 marks a patch with no package for that layer.
                bool clientPackageExists = clientTargetedRevision != -1;
                int serviceTargetedRevision = patch.ServiceDescription.Revision;
                int serviceMinimumRevision = patch.ServiceDescription.MinRevision;
                bool servicesPackageExists = serviceTargetedRevision != -1;
                TraceAggregator.Current.WriteLine("Paramètres : " + Environment.NewLine
                    + "currentLastCompatibilityBreakingServicesRevision " + currentLastCompatibilityBreakingServicesRevision.ToString() + Environment.NewLine
                    + "callingLastCompatibilityBreakingServicesRevision " + callingLastCompatibilityBreakingServicesRevision.ToString() + Environment.NewLine
                    + "clientTargetedRevision " + clientTargetedRevision.ToString() + Environment.NewLine
                    + "clientMinimumRevision " + clientMinimumRevision.ToString() + Environment.NewLine
                    + "clientPackageExists " + clientPackageExists.ToString() + Environment.NewLine
                    + "serviceTargetedRevision " + serviceTargetedRevision.ToString() + Environment.NewLine
                    + "serviceMinimumRevision " + serviceMinimumRevision.ToString() + Environment.NewLine
                    + "servicesPackageExists " + servicesPackageExists.ToString() + Environment.NewLine
                    + "serverServiceRevision " + deploymentInfos.SetupInfos.ServerServicesRevision.ToString());
                // Client side: the patch must move the client forward, and its minimum must be
                // absent (-1), already installed, or reached by a patch kept earlier.
                if (clientPackageExists && clientTargetedRevision > clientRevision)
                {
                    if (clientMinimumRevision == -1 || clientMinimumRevision <= clientRevision || clientMinimumRevision <= lastClientRevision)
                    {
                        TraceAggregator.Current.WriteLine("Patch " + patch.Id.ToString() + " est à appliquer sur le client.");
                        isApplicable = true;
                    }
                }
                // Service side is considered only when the client side did not already qualify and
                // the caller has a service layer. The same three-way minimum rule applies, against
                // the service revisions.
                if (!isApplicable && isServiceLayer && servicesPackageExists && serviceRevision < serviceTargetedRevision)
                {
                    if (serviceMinimumRevision == -1 || serviceMinimumRevision <= serviceRevision || serviceMinimumRevision <= lastServiceRevision)
                    {
                        TraceAggregator.Current.WriteLine("Patch " + patch.Id.ToString() + " est à appliquer sur le service.");
                        isApplicable = true;
                    }
                }
                // A required model restricts the patch to callers with that exact model id.
                // Guid.Empty means any model. A mismatch rejects the patch even when a layer
                // qualified.
                Guid requiredModeleId = patch.ClientDescription.RequiredModeleId;
                if (!GuidHelper.IsEqual(requiredModeleId, Guid.Empty) && !GuidHelper.IsEqual(requiredModeleId, modeleId))
                {
                    TraceAggregator.Current.WriteLine("Patch " + patch.Id.ToString() + " refusé car requiredModeleId : " + requiredModeleId.ToString() + " <> " + modeleId.ToString());
                    isApplicable = false;
                }
                // For remote-services callers, the patch's breaking revision is taken from the
                // client description when positive, else from the service description. It must not
                // exceed the server's, and the caller's own breaking revision must not exceed the
                // server's either.
                if (isApplicable && deploymentInfos.SetupInfos.IsUsingRemoteServices)
                {
                    if (clientPackageExists && patch.ClientDescription.LastCompatibilityBreakingServicesRevision > 0)
                    {
                        patchLastCompatibilityBreakingServicesRevision = patch.ClientDescription.LastCompatibilityBreakingServicesRevision;
                    }
                    else if (servicesPackageExists && patch.ServiceDescription.LastCompatibilityBreakingServicesRevision > 0)
                    {
                        patchLastCompatibilityBreakingServicesRevision = patch.ServiceDescription.LastCompatibilityBreakingServicesRevision;
                    }
                    if (patchLastCompatibilityBreakingServicesRevision > currentLastCompatibilityBreakingServicesRevision)
                    {
                        TraceAggregator.Current.WriteLine("Patch " + patch.Id.ToString() + " refusé car patchLastCompatibilityBreakingServicesRevision : " + patchLastCompatibilityBreakingServicesRevision.ToString() + " > currentLastCompatibilityBreakingServicesRevision : " + currentLastCompatibilityBreakingServicesRevision.ToString());
                        isApplicable = false;
                    }
                    else if (callingLastCompatibilityBreakingServicesRevision > currentLastCompatibilityBreakingServicesRevision)
                    {
                        TraceAggregator.Current.WriteLine("Patch " + patch.Id.ToString() + " refusé car callingLastCompatibilityBreakingServicesRevision : " + callingLastCompatibilityBreakingServicesRevision.ToString() + " > currentLastCompatibilityBreakingServicesRevision :" + currentLastCompatibilityBreakingServicesRevision.ToString());
                        isApplicable = false;
                    }
                }
                // Only kept patches advance the trackers, so a rejected patch cannot satisfy a
                // later patch's minimum revision.
                if (isApplicable)
                {
                    if (lastClientRevision < clientTargetedRevision)
                    {
                        lastClientRevision = clientTargetedRevision;
                    }
                    if (lastServiceRevision < serviceTargetedRevision)
                    {
                        lastServiceRevision = serviceTargetedRevision;
                    }
                    compatiblePatches.Add(patch);
                }
            }
            return compatiblePatches;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void CheckSetupUpdates(DeploymentProviderInfos infos, in List<InternalPackageUpdateInfos> relevantUpdates, UpdateProviderCentralizedServer webRepository, bool isUsingCentralizedWebServer, GetMostRelevantUpdatesParamsV1 parameters)
        {
            TraceAggregator.Current.WriteLine("Recherche de setup pour l'application :  - " + infos.ApplicationInfos.ApplicationName + Environment.NewLine
                + " - Installée en : " + infos.ApplicationInfos.ApplicationPath + " " + Environment.NewLine
                + " - Version : " + infos.ApplicationInfos.Version + " " + Environment.NewLine
                + " - BaseVersion : " + (infos.ApplicationInfos.CurrentBaseVersion ?? string.Empty) + " ");
            InternalPackageUpdateInfos relevantSetup = CheckMostRelevantSetup(infos, webRepository, isUsingCentralizedWebServer);
            // Find uses the in-memory parameters as last loaded. This method does not reload the
            // file.
            UpdaterParametersItem currentSettings = CurrentUpdaterParameters.Find(infos.ApplicationInfos.ApplicationName, infos.ApplicationInfos.ApplicationPath);
            if (relevantSetup == null && currentSettings != null && EnumerableHelper.IsNotNullOrEmpty(currentSettings.LinkedApplications))
            {
                relevantSetup = CheckSetupUpdatesForLinkedApp(infos, isUsingCentralizedWebServer, relevantSetup, currentSettings, parameters);
            }
            if (relevantSetup != null)
            {
                relevantUpdates.Add(relevantSetup);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Ne doit pas être bloquant")]
        private static InternalPackageUpdateInfos CheckSetupUpdatesForLinkedApp(DeploymentProviderInfos infos, bool isUsingCentralizedWebServer, InternalPackageUpdateInfos relevantSetup, UpdaterParametersItem currentSettings, GetMostRelevantUpdatesParamsV1 parameters)
        {
            foreach (KeyValuePair<string, string> linkedApplication in currentSettings.LinkedApplications)
            {
                try
                {
                    // The key of a linked application is its path and the value its name, hence
                    // Find(Value, Key).
                    UpdaterParametersItem linkedAppSettings = CurrentUpdaterParameters.Find(linkedApplication.Value, linkedApplication.Key);
                    if (linkedAppSettings != null)
                    {
                        string version = string.Empty;
                        if (EnumerableHelper.IsNotNullOrEmpty(infos.SetupInfos.LinkedApplicationsInfos))
                        {
                            // The version comes from the caller's LinkedApplicationsInfos entry
                            // with the same name and path. When there is no such entry, or it has
                            // no version, the caller's own version is used.
                            version = infos.SetupInfos.LinkedApplicationsInfos.FirstOrDefault(linkedApp =>
                                    string.Equals(linkedApp.ApplicationInfos.ApplicationName, linkedAppSettings.ApplicationName, StringComparison.OrdinalIgnoreCase)
                                    && string.Equals(linkedApp.ApplicationInfos.ApplicationPath, linkedAppSettings.ApplicationPath, StringComparison.OrdinalIgnoreCase))
                                ?.ApplicationInfos?.Version ?? infos.ApplicationInfos.Version;
                        }
                        else
                        {
                            version = infos.ApplicationInfos.Version;
                        }
                        // Guid.Parse on the last stored model id throws when ModelIds is empty or
                        // holds no valid Guid. The catch below then skips that linked application.
                        var linkedInfos = new DeploymentProviderInfos
                        {
                            ApplicationInfos = new ApplicationDescription(linkedAppSettings.ApplicationName, linkedAppSettings.ApplicationPath)
                            {
                                CurrentBaseVersion = infos.ApplicationInfos.CurrentBaseVersion,
                                IsHosted = linkedAppSettings.IsFah,
                                SetupCulture = infos.ApplicationInfos.SetupCulture,
                                Version = version
                            },
                            SetupInfos = new SetupInfos(
                                infos.SetupInfos.ClientLayer,
                                infos.SetupInfos.ServiceLayer,
                                infos.SetupInfos.DatabaseLayer,
                                infos.SetupInfos.ClientLayerRevision,
                                infos.SetupInfos.ServiceLayerRevision,
                                infos.SetupInfos.ClientLastCompatibilityBreakingServicesRevision,
                                infos.SetupInfos.ServiceLastCompatibilityBreakingServicesRevision,
                                infos.SetupInfos.ServerServicesRevision,
                                infos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision,
                                Guid.Parse(linkedAppSettings.ModelIds.Last()),
                                infos.SetupInfos.OSMachine,
                                infos.SetupInfos.LocalConnectionTest,
                                infos.SetupInfos.IsUsingRemoteServices)
                        };
                        TraceAggregator.Current.WriteLine("Recherche de setup pour l'application liée :  - " + linkedInfos.ApplicationInfos.ApplicationName + Environment.NewLine
                            + " - Installée en : " + linkedInfos.ApplicationInfos.ApplicationPath + " " + Environment.NewLine
                            + " - Version : " + linkedInfos.ApplicationInfos.Version + " " + Environment.NewLine
                            + " - BaseVersion : " + (linkedInfos.ApplicationInfos.CurrentBaseVersion ?? string.Empty) + " ");
                        // A separate provider is built for the linked infos so the online lookup
                        // is done for the linked application, and it is disposed right after the
                        // search.
                        using (var webRepository = new UpdateProviderCentralizedServer(CurrentUpdaterParameters, linkedInfos, parameters))
                        {
                            relevantSetup = CheckMostRelevantSetup(linkedInfos, webRepository, isUsingCentralizedWebServer);
                        }
                        if (relevantSetup != null)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceAggregator.Current.WriteLine("Une erreur s'est produite pendant la recherche de mise à jour pour une application en lien avec l'application appelante : " + ex.ToString());
                }
            }
            return relevantSetup;
        }

        /// <summary>
        /// Chooses a single setup. Client-only callers without the centralized server, and offline
        /// callers when disconnected updates are allowed, choose from local setups only. Otherwise
        /// online setups are merged with local ones and the best is picked. If that merged set
        /// yields nothing and disconnected updates are allowed, the local setups are tried again.
        /// </summary>
        private static InternalPackageUpdateInfos CheckMostRelevantSetup(DeploymentProviderInfos infos, UpdateProviderCentralizedServer webRepository, bool isUsingCentralizedWebServer)
        {
            InternalPackageUpdateInfos relevantSetup;
            List<InternalPackageUpdateInfos> localSetups = FileRepository.GetSetupUpdates(infos);
            bool isClientOnly = infos.SetupInfos.ClientLayer && !infos.SetupInfos.ServiceLayer;
            if (!isUsingCentralizedWebServer && isClientOnly)
            {
                relevantSetup = GetMostRelevantSetupPackage(infos, localSetups);
            }
            else if (webRepository.HasConnectionIssues && AllowDisconectedUpdates)
            {
                relevantSetup = GetMostRelevantSetupPackage(infos, localSetups);
            }
            else
            {
                // Merging works as for patches. An online setup known locally takes the local file
                // location. One unknown locally is kept only for centralized callers. Valid
                // local-only setups are then added.
                List<InternalPackageUpdateInfos> onlineSetups = webRepository.GetSetupUpdates();
                var candidateSetups = new List<InternalPackageUpdateInfos>();
                foreach (InternalPackageUpdateInfos availableSetup in onlineSetups)
                {
                    InternalPackageUpdateInfos localSetup = localSetups.FirstOrDefault(local =>
                        GuidHelper.IsEqual(local.PackageUpdateInformations.PackageDescription.Id, availableSetup.PackageUpdateInformations.PackageDescription.Id));
                    if (localSetup != null)
                    {
                        availableSetup.FileLocation = localSetup.FileLocation;
                        candidateSetups.Add(availableSetup);
                    }
                    else if (isUsingCentralizedWebServer)
                    {
                        candidateSetups.Add(availableSetup);
                    }
                }
                foreach (InternalPackageUpdateInfos localyAvailableSetup in localSetups)
                {
                    if (localyAvailableSetup.PackageUpdateInformations.IsValid
                        && !candidateSetups.Any(setup => GuidHelper.IsEqual(setup.PackageUpdateInformations.PackageDescription.Id, localyAvailableSetup.PackageUpdateInformations.PackageDescription.Id)))
                    {
                        candidateSetups.Add(localyAvailableSetup);
                    }
                }
                relevantSetup = GetMostRelevantSetupPackage(infos, candidateSetups);
                if (relevantSetup == null && AllowDisconectedUpdates)
                {
                    relevantSetup = GetMostRelevantSetupPackage(infos, localSetups);
                }
            }
            return relevantSetup;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool ExtrapolateIfCallerWantCentralizedUpdates(DeploymentProviderInfos infos)
        {
            try
            {
                if (File.Exists(infos.SetupInfos.LocalConnectionTest))
                {
                    UpdaterParametersItem settings = CurrentUpdaterParameters.Find(infos.ApplicationInfos.ApplicationName, infos.ApplicationInfos.ApplicationPath);
                    if (settings != null)
                    {
                        return settings.IsUsingCentralizedServer;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Keeps compatible setups and walks them by ascending version, then update type. A Major
        /// setup replaces the current choice when its version is at least as high. A non-Major one
        /// can do so only while no Major is chosen. Example: 2.0 Minor, 2.1 Major, 2.2 Minor gives
        /// 2.1 Major. With no Major, the highest non-Major wins. A version string that Version
        /// cannot parse throws.
        /// </summary>
        private static InternalPackageUpdateInfos GetMostRelevantSetupPackage(DeploymentProviderInfos clientInfos, List<InternalPackageUpdateInfos> setupDescriptions)
        {
            InternalPackageUpdateInfos mostRelevant = null;
            IEnumerable<InternalPackageUpdateInfos> compatibleSetups = setupDescriptions
                .Where(setup => DeploymentHelper.IsClientCompatible(setup.PackageUpdateInformations, clientInfos))
                .OrderBy(setup => new Version(setup.PackageUpdateInformations.PackageDescription.Version))
                .ThenBy(setup => setup.PackageUpdateInformations.PackageDescription.UpdateType);
            foreach (InternalPackageUpdateInfos setup in compatibleSetups)
            {
                if (setup.PackageUpdateInformations.PackageDescription.UpdateType == SetupUpdateLevel.Major)
                {
                    if (mostRelevant == null || new Version(mostRelevant.PackageUpdateInformations.PackageDescription.Version) <= new Version(setup.PackageUpdateInformations.PackageDescription.Version))
                    {
                        mostRelevant = setup;
                    }
                }
                else if (mostRelevant == null || mostRelevant.PackageUpdateInformations.PackageDescription.UpdateType != SetupUpdateLevel.Major)
                {
                    if (mostRelevant == null || new Version(mostRelevant.PackageUpdateInformations.PackageDescription.Version) <= new Version(setup.PackageUpdateInformations.PackageDescription.Version))
                    {
                        mostRelevant = setup;
                    }
                }
            }
            return mostRelevant;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static bool CheckDRI(SetupDescription packageInfos)
        {
            if (AllowDisconectedUpdates)
            {
                return true;
            }
            if (packageInfos.IsGenerated)
            {
                return true;
            }
            bool isAllowed = false;
            try
            {
                if (packageInfos.FullSetup || packageInfos.PackageDataType == SetupPackageType.Bundle && !packageInfos.PackagesDescriptions.Any())
                {
                    isAllowed = FastUpdateService.IsSetupStillValid(packageInfos.Id.ToString()).Value;
                    if (!isAllowed)
                    {
                        TraceAggregator.Current.WriteLine("Package not allowed by DRI");
                    }
                }
                else
                {
                    isAllowed = true;
                }
            }
            catch (Exception ex)
            {
                isAllowed = false;
                TraceAggregator.Current.WriteLine("Communication error : " + ex.Message);
            }
            if (IsDebugModeActivate())
            {
                TraceAggregator.Current.WriteLine("Allowed to install : " + isAllowed.ToString());
            }
            return isAllowed;
        }

        /// <summary>
        /// The registry flag read at type initialization wins. Otherwise the configuration Debug
        /// value is used when set, and false when it is not.
        /// </summary>
        private static bool IsDebugModeActivate()
        {
            if (_isActiveDebugModeRegistry)
            {
                return true;
            }
            if (SetupParameters.Default.Service.Debug.HasValue)
            {
                return SetupParameters.Default.Service.Debug.Value;
            }
            return false;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Gestion locale de l'erreur")]
        internal static PackageUpdate GetUpdatedDescription(string updateId, out bool hadConnectionIssues)
        {
            PackageUpdate packageUpdate = null;
            hadConnectionIssues = false;
            try
            {
                SimpleBusinessResult<PackageUpdateV1> result = FastUpdateService.GetUpdatePackageInfos(updateId);
                if (result.IsSuccess)
                {
                    packageUpdate = DeploymentConverter.GetPackageUpdate(result.Value);
                }
                else if (result.ErrorId == 9108)
                {
                    TraceAggregator.Current.WriteLine(string.Format("{0} Le paquet demandé ({1}) n'existe plus sur le serveur : Id : {2} : Message d'erreur : {3} {4}",
                        Environment.NewLine, updateId ?? "null", result.ErrorId, result.ErrorMessage ?? "VIDE", Environment.NewLine));
                }
                else
                {
                    TraceAggregator.Current.WriteLine(string.Format("{0} @ : {1} {2} Erreur lors de la mise à jour des informations du paquet {3} coté serveur : Id : {4} : Message d'erreur : {5} {6}",
                        Environment.NewLine, Environment.StackTrace, Environment.NewLine, updateId ?? "null", result.ErrorId, result.ErrorMessage ?? "VIDE", Environment.NewLine));
                }
            }
            catch (Exception ex)
            {
                hadConnectionIssues = true;
                TraceAggregator.Current.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Error while updating packages informations : {0}:{1}", ex.GetType().ToString(), ex.Message));
            }
            return packageUpdate;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Gestion locale de l'erreur")]
        public static PackageUpdateTransfers GetUpdatedDescriptions(List<string> updateIds)
        {
            Requires.NotNull(updateIds, "updateIds");
            try
            {
                List<Guid> updateIdGuids = updateIds
                    .Select(ParseGuid)
                    .Where(guid => guid.HasValue)
                    .Select(guid => guid.Value)
                    .ToList();
                SimpleBusinessResult<List<PackageUpdateV1>> result = null;
                try
                {
                    result = FastUpdateService.GetUpdatePackagesInfos(new Collection<string>(updateIds));
                    // A null list is replaced so the LINQ queries below can run unchanged.
                    if (result.Value == null)
                    {
                        result.Value = new List<PackageUpdateV1>();
                    }
                }
                catch (Exception ex)
                {
                    // When the server call throws, an empty list stands in for its answer. Every
                    // parsed id then lands in missingPackages, and the whole call still returns
                    // NewReturnedCorrectly.
                    result = new SimpleBusinessResult<List<PackageUpdateV1>> { Value = new List<PackageUpdateV1>() };
                    TraceAggregator.Current.WriteLine(string.Format("Erreur retournée depuis IsaBosc pendant la récupération des informations sur les mises à jour (GetUpdatePackagesInfos) : {0}", ex));
                }
                if (!result.IsSuccess && EnumerableHelper.IsNotNullOrEmpty(result.ErrorMessage))
                {
                    TraceAggregator.Current.WriteLine("Erreur retournée depuis IsaBosc pendant la récupération des informations sur les mises à jour (GetUpdatePackagesInfos) : " + result.ErrorMessage);
                }
                // Only packages that were asked for are kept, even if the server returns others.
                List<PackageUpdateTransfer> foundPackages = result.Value
                    .Where(update => updateIdGuids.Contains(update.PackageDescription.Id))
                    .Select(updatedDescription => PackageUpdateTransfer.PackageFoundOnServer(DeploymentConverter.GetPackageUpdate(updatedDescription)))
                    .ToList();
                TraceAggregator.Current.WriteLine(string.Format("Nombre de paquets mises à jour depuis le serveur : {0}", foundPackages.Count));
                IEnumerable<Guid> returnedIds = result.Value.Select(update => update.PackageDescription.Id);
                List<PackageUpdateTransfer> missingPackages = updateIdGuids
                    .Except(returnedIds)
                    .Select(updateId => PackageUpdateTransfer.PackageNotFound(updateId))
                    .ToList();
                if (missingPackages.Count > 0)
                {
                    TraceAggregator.Current.WriteLine(string.Format("Nombre de paquets qui n'existent plus sur le serveur : {0}", missingPackages.Count));
                }
                return PackageUpdateTransfers.NewReturnedCorrectly(foundPackages.Union(missingPackages).ToList());
            }
            catch (Exception ex)
            {
                TraceAggregator.Current.WriteLine(string.Format("Erreur pendant la récupération des informations sur les mises à jour : {0}", ex));
                return PackageUpdateTransfers.NewWithConnectionIssues();
            }
        }

        /// <summary>
        /// Turns an unparseable string into null so GetUpdatedDescriptions can drop it with a
        /// HasValue filter.
        /// </summary>
        private static Guid? ParseGuid(string str)
        {
            Guid guid;
            if (Guid.TryParse(str, out guid))
            {
                return guid;
            }
            return null;
        }

        /// <summary>
        /// Uses a precomputed checksum file beside the package when one exists: its path is the
        /// package path with the package extension swapped for the checksum extension. Otherwise it
        /// hashes the package file. The stream allows other readers and writers
        /// (FileShare.ReadWrite), and ownership passes to the caller.
        /// </summary>
        private static SetupStreamResponse GetPackageStream(GetSetupParameters param)
        {
            var response = new SetupStreamResponse();
            string packagePath = FileRepository.GetUpdatePath(param.Infos);
            string checksumPath = packagePath.Replace(DeploymentConst.SetupPackageExtention, DeploymentConst.SetupCheckSumExtention);
            if (File.Exists(checksumPath))
            {
                response.Checksum = File.ReadAllText(checksumPath);
            }
            else
            {
                response.Checksum = CalcCheckSum(packagePath);
            }
            var packageFile = new FileInfo(packagePath);
            response.Size = packageFile.Length;
            response.Stream = new FileStream(packagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return response;
        }

        /// <summary>
        /// Uses the same hash function as CheckSetup, so checksums from both paths are comparable.
        /// </summary>
        private static string CalcCheckSum(string fileName)
        {
            return FilesCompare.GenerateHashKey(fileName);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Les traductions devraient être fait côté client plutôt qu'ici où on ne peut pas connaitre la langue de l'application", MessageId = "Lanlavik.UpdaterService.UpdateManager.DeploymentConverter.AddError<Lanlavik.Deployment.SetupDescriptionV1>(Lanlavik.Data.SimpleBusinessResult<T>,System.Int32,System.String)")]
        private static void CheckLayersCompatibility(DeploymentProviderInfos infos, SimpleBusinessResult<SetupDescriptionV1> br)
        {
            if (infos.SetupInfos.ClientLayer)
            {
                if (infos.SetupInfos.ClientLayerRevision < infos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision)
                {
                    DeploymentConverter.AddError(br, BusinessErrorKinds.DeploymentRef.CompatibilityBreakingServicesRevision, "Deployment.Deployment.LayersCompatibilityForClientException");
                    return;
                }
                if (infos.SetupInfos.ServerServicesRevision < infos.SetupInfos.ClientLastCompatibilityBreakingServicesRevision)
                {
                    DeploymentConverter.AddError(br, BusinessErrorKinds.DeploymentRef.CompatibilityBreakingServicesRevision, "Deployment.Deployment.LayersCompatibilityForServicesException");
                }
            }
        }

        /// <summary>
        /// A download failure or a pending download takes precedence over any installation state.
        /// Otherwise the installation state is mapped one to one. Installation states not listed
        /// here stay Unknown.
        /// </summary>
        private static ControllableUpdateState ConvertDownloadAndInstallStateToUpdateState(DownloadState downloadState, InstallationState installationState)
        {
            ControllableUpdateState updateState = ControllableUpdateState.Unknown;
            if (downloadState == DownloadState.Error)
            {
                updateState = ControllableUpdateState.DownloadFailed;
            }
            else if (downloadState == DownloadState.Pending)
            {
                updateState = ControllableUpdateState.Downloading;
            }
            else if (installationState == InstallationState.ReadyToInstall)
            {
                updateState = ControllableUpdateState.ReadyToInstall;
            }
            else if (installationState == InstallationState.Installing)
            {
                updateState = ControllableUpdateState.Installing;
            }
            else if (installationState == InstallationState.Installed)
            {
                updateState = ControllableUpdateState.Installed;
            }
            else if (installationState == InstallationState.Failed)
            {
                updateState = ControllableUpdateState.InstallationFailed;
            }
            else if (installationState == InstallationState.Unknown)
            {
                updateState = ControllableUpdateState.Unknown;
            }
            return updateState;
        }

        /// <summary>
        /// Reloads the settings and finds the application. Its ServicesLayerRevision is set from
        /// the manifest in the application's Services folder, or -1 when there is none. The
        /// manifest's last breaking revision is returned through lastLocalBreaking, with -1 when
        /// there is no settings entry or no manifest. The in-memory settings are changed but not
        /// saved.
        /// </summary>
        private static UpdaterParametersItem GetCurrentApplicationInfos(string applicationName, string applicationPath, out int lastLocalBreaking)
        {
            CurrentUpdaterParameters.Load();
            UpdaterParametersItem settings = CurrentUpdaterParameters.Find(applicationName, applicationPath);
            var manifest = new FileInfo(Path.Combine(applicationPath, "Services", LayerDescription.PatchManifestName));
            lastLocalBreaking = -1;
            if (settings == null)
            {
                return null;
            }
            if (manifest.Exists)
            {
                LayerDescription layerDescription = LayerDescription.GetLayerDescriptionFromManifest(manifest);
                settings.ServicesLayerRevision = layerDescription.Revision;
                lastLocalBreaking = layerDescription.LastCompatibilityBreakingServicesRevision;
            }
            else
            {
                settings.ServicesLayerRevision = -1;
            }
            return settings;
        }

        /// <summary>
        /// Starts the update manager of the service's repository, once: the downloads of the
        /// registered applications' updates, and at each of its passes the import of the finished
        /// downloads into the repository and the repository's cleaning.
        /// </summary>
        public static void StartUpdateManager()
        {
            // A second call while a manager exists does nothing. The null check is not locked.
            if (_applicationUpdater == null)
            {
                _applicationUpdater = new ApplicationUpdater(UpdaterRepositoryFolder, UpdateAndCleanRepository);
                _applicationUpdater.Start();
            }
        }

        /// <summary>
        /// Disposes the running manager and clears the field, so a later StartUpdateManager creates
        /// a new one.
        /// </summary>
        public static void StopUpdateManager()
        {
            _applicationUpdater?.Dispose();
            _applicationUpdater = null;
        }

        /// <summary>
        /// The repository is refreshed before cleaning, so CleanRepository judges packages against
        /// the current index and the downloads just imported.
        /// </summary>
        private static void UpdateAndCleanRepository()
        {
            using (TraceAggregator.InitializeTraceContext("Mise à jour et nettoyage du repository", TraceLevel.Info))
            {
                FileRepository.UpdateRepository();
                CleanRepository();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void CleanRepository()
        {
            try
            {
                var repositoryDirectory = new DirectoryInfo(RepositoryFolder);
                // Only package files directly in the repository folder are considered, not
                // subfolders.
                FileInfo[] packageFiles = repositoryDirectory.GetFiles("*.dplx");
                if (packageFiles.Any())
                {
                    CurrentUpdaterParameters.Load();
                    Collection<UpdaterParametersItem> registeredApplications = CurrentUpdaterParameters.RegisteredApplications;
                    // Registered applications are grouped by radical, so each package is checked
                    // only against applications sharing its radical. Keys use the default
                    // case-sensitive string comparer.
                    var registeredApplicationsByRadical = new Dictionary<string, List<UpdaterParametersItem>>();
                    foreach (UpdaterParametersItem application in registeredApplications)
                    {
                        string radicalApp = LayerDescription.GetRadicalApp(application.ApplicationName);
                        List<UpdaterParametersItem> applications;
                        if (!registeredApplicationsByRadical.TryGetValue(radicalApp, out applications))
                        {
                            applications = new List<UpdaterParametersItem>();
                            registeredApplicationsByRadical.Add(radicalApp, applications);
                        }
                        applications.Add(application);
                    }
                    var filesToRemove = new List<FileInfo>();
                    foreach (FileInfo packageFile in packageFiles)
                    {
                        string fileId = Path.GetFileNameWithoutExtension(packageFile.Name);
                        bool hadConnectionIssues;
                        bool hasBeenValuedByDownloadServer;
                        PackageUpdate packageUpdate = FileRepository.GetUpdatedPackageDescription(fileId, out hadConnectionIssues, out hasBeenValuedByDownloadServer);
                        // A connection problem leaves the package alone, so an unreachable server
                        // cannot trigger deletions.
                        if (!hadConnectionIssues)
                        {
                            if (packageUpdate == null)
                            {
                                filesToRemove.Add(packageFile);
                            }
                            else if (hasBeenValuedByDownloadServer && !packageUpdate.IsValid)
                            {
                                filesToRemove.Add(packageFile);
                            }
                            else
                            {
                                // A full setup that is not generated and that the download server
                                // did not describe is removed without checking which applications
                                // need it.
                                if (!hasBeenValuedByDownloadServer
                                    && !(packageUpdate.PackageDescription?.IsGenerated ?? false)
                                    && (packageUpdate.PackageDescription?.FullSetup ?? false))
                                {
                                    filesToRemove.Add(packageFile);
                                    continue;
                                }
                                string applicationName = GetApplicationName(fileId, packageUpdate, hasBeenValuedByDownloadServer);
                                // A package whose application name cannot be determined is kept.
                                if (!EnumerableHelper.IsNullOrEmpty(applicationName))
                                {
                                    applicationName = LayerDescription.GetRadicalApp(applicationName);
                                    bool isStillNeeded = CheckIfUpdateIsStillNeeded(applicationName, packageFile, packageUpdate, registeredApplicationsByRadical);
                                    // A "CO" bundle is also kept when a "CP" application still
                                    // needs it.
                                    if (packageUpdate.PackageDescription.PackageDataType == SetupPackageType.Bundle && string.Equals(applicationName, "CO"))
                                    {
                                        isStillNeeded = isStillNeeded || CheckIfUpdateIsStillNeeded("CP", packageFile, packageUpdate, registeredApplicationsByRadical);
                                    }
                                    if (!isStillNeeded)
                                    {
                                        filesToRemove.Add(packageFile);
                                    }
                                }
                            }
                        }
                    }
                    if (filesToRemove.Any())
                    {
                        // The index file is taken from the folder of the first removed package.
                        // All candidates come from RepositoryFolder, so this is the repository's
                        // own index. The index is restored and the repository refreshed only when
                        // that file exists.
                        var indexFile = new FileInfo(Path.Combine(filesToRemove[0].Directory.FullName, "Index.xml"));
                        foreach (FileInfo fileToRemove in filesToRemove)
                        {
                            UpdateProviderFile.RemovePackage(fileToRemove.FullName);
                        }
                        if (indexFile.Exists)
                        {
                            FileRepository.RestoreIndex(indexFile.FullName);
                            FileRepository.UpdateRepository();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString(), TraceLevel.Warning);
            }
        }

        /// <summary>
        /// Takes the application name from the package description. When it is empty and the
        /// download server described the package, the name comes from the offline description
        /// instead. Returns the radical of the name, or an empty string, traced, when no name is
        /// found.
        /// </summary>
        private static string GetApplicationName(string fileId, PackageUpdate updatePackageDescription, bool hasBeenValuedByDownloadServer)
        {
            string applicationName = updatePackageDescription.PackageDescription.ApplicationName;
            if (string.IsNullOrEmpty(applicationName) && hasBeenValuedByDownloadServer)
            {
                applicationName = FileRepository.GetOffLineDescription(fileId).PackageDescription.ApplicationName;
            }
            if (string.IsNullOrEmpty(applicationName))
            {
                Trace.WriteLine("DeploymentService.CleanRepository le nom de l'application n'a pas pu être récupéré pour le fichier '" + fileId + "'", TraceLevel.Info);
                return string.Empty;
            }
            applicationName = LayerDescription.GetRadicalApp(applicationName);
            return applicationName;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        private static bool CheckIfUpdateIsStillNeeded(string applicationName, FileInfo updateFile, PackageUpdate updatePackageDescription, Dictionary<string, List<UpdaterParametersItem>> registeredApplicationsDico)
        {
            bool isStillNeeded = false;
            List<UpdaterParametersItem> applications;
            if (registeredApplicationsDico.TryGetValue(applicationName, out applications))
            {
                foreach (UpdaterParametersItem application in applications)
                {
                    bool isTargeted = true;
                    if (updatePackageDescription.PackageDescription.PackageDataType == SetupPackageType.Setup)
                    {
                        isTargeted = false;
                        foreach (string modelId in UpdateProviderFile.GetModelIdList(updateFile.FullName))
                        {
                            if (application.ModelIds.FirstOrDefault(m => m.Equals("{" + modelId + "}", StringComparison.OrdinalIgnoreCase)) != null)
                            {
                                isTargeted = true;
                                break;
                            }
                        }
                    }
                    if (isTargeted)
                    {
                        Version currentVersion = application.CurrentVersion;
                        switch (updatePackageDescription.PackageDescription.PackageDataType)
                        {
                            case SetupPackageType.Parameters:
                                break;
                            case SetupPackageType.Setup:
                            case SetupPackageType.Bundle:
                                if (Data.VersionHelper.WithoutRevision(new Version(updatePackageDescription.PackageDescription.Version)) >= currentVersion)
                                {
                                    isStillNeeded = true;
                                }
                                break;
                            case SetupPackageType.Patch:
                                if (Data.VersionHelper.WithoutRevision(new Version(updatePackageDescription.PackageDescription.VersionMax)) >= currentVersion)
                                {
                                    isStillNeeded = true;
                                }
                                break;
                            default:
                                Trace.WriteLine(string.Format("Le type de paquet {0} n'est pas implémenté dans la méthode {1}", updatePackageDescription.PackageDescription.PackageDataType, "CleanRepository"), TraceLevel.Info);
                                break;
                        }
                    }
                }
            }
            return isStillNeeded;
        }

        /// <summary>
        /// Under the state-file lock, this loads the update states and refreshes the repository. It
        /// then runs the processors in order: download states, targeted installations, package
        /// information, installation states. Finally it saves. When updating the package
        /// information fails, the method returns that error before the installation states are
        /// updated and before anything is saved.
        /// </summary>
        private SimpleBusinessResult<List<ControllableUpdateDescription>> GetAllRegisteredUpdates()
        {
            var result = new SimpleBusinessResult<List<ControllableUpdateDescription>>();
            List<ControllableUpdateDescription> updates = null;
            lock (CompleteUpdateStates.FileIsInUpdateStateLock)
            {
                CompleteUpdateStates.Load();
                updates = CompleteUpdateStates.UpdateStates;
                FileRepository.UpdateRepository();
                DownloadStatesProcessor.UpdateDownloadStates(UpdaterRepositoryFolder, FileRepository, updates);
                TargetedInstallationsDataProcessor.UpdateTargetedInstallationsData(updates);
                SimpleBusinessResult packageInformationResult = PackageInformationProcessor.UpdateAllPackageInformations(FileRepository, updates);
                if (!packageInformationResult.IsSuccess)
                {
                    result.ErrorMessage = packageInformationResult.ErrorMessage;
                    result.ErrorId = packageInformationResult.ErrorId;
                    return result;
                }
                InformationStatesProcessor.UpdateAllInstallationStates(updates);
                CompleteUpdateStates.Save();
            }
            result.Value = updates;
            return result;
        }
    }
}
