/*
 * Builds, at construction, the list of updates offered by a central update server for one
 * installed application, then serves that list filtered by package kind. The constructor resolves
 * the application's registered updater parameters, or rebuilds them from local setup data when the
 * local connection test file is missing. It then sends a GetUpdates request, fetches package
 * details for the returned update ids, pairs each description with its package, and turns each
 * pair into a download entry. GetSetupUpdates, GetPatchUpdates and GetParamsUpdates all filter
 * that same list. If the server call throws, the list stays empty and HasConnectionIssues is set.
 */
using Lanlavik.Collections;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Data.Package;
using Lanlavik.Deployment;
using Lanlavik.UpdaterService.Data;
using Lanlavik.UpdaterService.Helpers;
using Lanlavik.UpdaterService.UpdateManager;
using Lanlavik.UpdaterService.UpdateManager.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using USIDM = Lanlavik.Deployment;

namespace Lanlavik.UpdaterService
{
    internal class UpdateProviderCentralizedServer : IDisposable
    {
        /// <summary>
        /// Keys read from a patch package's Properties by CreateOrDiscardPatchDescription. All six
        /// must be present, and the same six are listed in the error text built when one is
        /// missing.
        /// </summary>
        internal const string Key_ClientRevision = "ClientRevision";

        internal const string Key_ClientMinRevision = "ClientMinRevision";

        internal const string Key_ClientBreakingRevision = "ClientBreakingRevision";

        internal const string Key_ServicesRevision = "ServicesRevision";

        internal const string Key_ServicesMinRevision = "ServicesMinRevision";

        internal const string Key_ServicesBreakingRevision = "ServicesBreakingRevision";
        /// <summary>
        /// Set only when the GetUpdates call throws, and never reset afterwards, so a failed
        /// instance keeps reporting the issue.
        /// </summary>
        private bool _hasInternetIssues;
        /// <summary>
        /// Filled once by the constructor and cleared by Dispose. Updates hands out this same
        /// instance, so callers see, and can change, the live list.
        /// </summary>
        private readonly List<InternalPackageUpdateInfos> _updates = new List<InternalPackageUpdateInfos>();

        /// <summary>
        /// Makes no server call: Updates stays empty and HasConnectionIssues stays false.
        /// </summary>
        public UpdateProviderCentralizedServer()
        {
        }

        /// <summary>
        /// Uses stream download locations, because PreferHttpsDownload is false.
        /// </summary>
        public UpdateProviderCentralizedServer(UpdaterParameters updaterParameters, DeploymentProviderInfos infos)
        {
            this.InitializeAvailableUpdateListForGivenApplication(
                updaterParameters,
                infos,
                new GetMostRelevantUpdatesParamsV1 { PreferHttpsDownload = false });
        }

        public UpdateProviderCentralizedServer(UpdaterParameters updaterParameters, DeploymentProviderInfos infos, GetMostRelevantUpdatesParamsV1 parameters)
        {
            this.InitializeAvailableUpdateListForGivenApplication(updaterParameters, infos, parameters);
        }

        public void Dispose()
        {
            // Clearing also empties the list for anyone still holding the reference returned by
            // Updates.
            this.Updates.Clear();
            GC.SuppressFinalize(this);
        }

        public List<InternalPackageUpdateInfos> Updates => this._updates;

        public bool HasConnectionIssues
        {
            get => this._hasInternetIssues;
            private set => this._hasInternetIssues = value;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Normal, vu le contexte")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Acceptable vu le contexte, actuellement")]
        private void InitializeAvailableUpdateListForGivenApplication(UpdaterParameters updaterParameters, DeploymentProviderInfos infos, GetMostRelevantUpdatesParamsV1 parameters)
        {
            // Stays null until one of the two branches below resolves it, and the method returns
            // before the request is built if both fail.
            UpdaterParametersItem? app = null;
            // When the local connection test file exists, the application must be registered under
            // both its name and its path. Otherwise the method returns and Updates stays empty.
            if (File.Exists(infos.SetupInfos.LocalConnectionTest))
            {
                app = updaterParameters.Find(
                    infos.ApplicationInfos.ApplicationName,
                    infos.ApplicationInfos.ApplicationPath);

                if (app == null)
                {
                    //Auquel cas le setup n'est pas enregistré dans le régistre. La mise à jour est alors impossible.
                    return;
                }
            }
            else
            {
                //Auquel cas le setup n'est pas enregistré dans le régistre. La mise à jour est alors impossible.
                // Cas toutefois particulier. La suite est un cas de secours.
                // Il arrive que le local connectiontest n'existe pas
                // car Désinstallation s'est achevé avant in fine de mise à jour (risque de crash).
                // Pour compenser cette lacune, on va tenter de refabriquer manuellement un semblant de local ConnectionTest
                // avec les infos dont on dispose
                app = TryForgeNewParamsWithLocalEquivalent(updaterParameters, infos, app);
                // app was null when passed to the fallback, so null here means no registered entry
                // matched, or the version string could not be parsed before a match was taken.
                if (app == null)
                {
                    //Pas de par pour la MAJ.
                    return;
                }
            }

            USIDM.GetUpdatesParamsV1 getUpdatesParameters = IsaUpdatesListProvider.GenerateGetUpdatesParameters(app);
            getUpdatesParameters.OSVersion = infos.SetupInfos?.OSMachine?.NumVersion;
            if (Version.TryParse(infos.ApplicationInfos.Version, out Version? applicationVersion))
            {
                getUpdatesParameters.CurrentVersion = applicationVersion;
            }

            getUpdatesParameters.IsFah = infos.ApplicationInfos.IsHosted;

            // Any exception from the call is traced and turned into HasConnectionIssues, so the
            // constructor itself does not throw for server errors.
            SimpleBusinessResult<USIDM.UpdateDescriptionV1Collection>? executionResult = null;
            try
            {
                TraceAggregator.Current.WriteLine("Paramètres envoyés à GetUpdates : " + TraceHelper.ToJson(getUpdatesParameters));
                executionResult = FastUpdateService.GetUpdates(getUpdatesParameters);
            }
            catch (Exception ex)
            {
                TraceAggregator.Current.WriteLine("Unable To Update : Error while connecting to update server :" + ex);
                this.HasConnectionIssues = true;
            }

            // An unsuccessful result or an empty collection leaves Updates untouched without
            // flagging a connection issue. Only a thrown exception sets the flag.
            if (!this.HasConnectionIssues && executionResult != null && executionResult.IsSuccess && executionResult.Value.Any())
            {
                // Package details for all returned update ids are fetched in one batch. If that
                // call is unsuccessful, nothing is added.
                SimpleBusinessResult<List<PackageUpdateV1>> updatesInfos = FastUpdateService.GetUpdatePackagesInfos(new System.Collections.ObjectModel.Collection<string>(executionResult.Value.Select(u => u.UpdateId).ToList()));
                if (updatesInfos.IsSuccess)
                {
                    Dictionary<USIDM.UpdateDescriptionV1, PackageUpdate> availableUpdates = new Dictionary<USIDM.UpdateDescriptionV1, PackageUpdate>();
                    foreach (USIDM.UpdateDescriptionV1 update in executionResult.Value)
                    {
                        // The query is lazy, so the conversion is run again for every update
                        // description while FirstOrDefault searches for a match.
                        IEnumerable<PackageUpdate> packageInfos = updatesInfos.Value.Select(package => DeploymentConverter.GetPackageUpdate(package));

                        KeyValuePair<USIDM.UpdateDescriptionV1, PackageUpdate?> pair = new KeyValuePair<USIDM.UpdateDescriptionV1, PackageUpdate?>(
                            update,
                            packageInfos.FirstOrDefault(package =>
                            {
                                try
                                {
                                    // A package matches when its id equals the description's
                                    // UpdateId parsed as a Guid. A non-Guid UpdateId is traced
                                    // once per package compared and matches nothing.
                                    return GuidHelper.IsEqual(package.PackageDescription.Id, Guid.Parse(update.UpdateId));
                                }
                                catch (FormatException)
                                {
                                    TraceAggregator.Current.WriteLine("An update seems to have an incorrect identifier : " + update.UpdateId);
                                    return false;
                                }
                            }));

                        // A description with no matching package is dropped here, so only paired
                        // descriptions reach the conversion.
                        if (pair.Value != null)
                        {
                            availableUpdates.Add(pair.Key, pair.Value);
                        }
                    }

                    // The conversion also drops service-update packages and picks the download
                    // address from PreferHttpsDownload.
                    List<InternalPackageUpdateInfos> toUpdates = TransformToInternalPackageUpdate(availableUpdates, parameters.PreferHttpsDownload);

                    // The list is cleared before refilling. Each added update is traced with its
                    // description fields, using "VIDE" for a missing title or id.
                    this.Updates.Clear();
                    foreach (InternalPackageUpdateInfos update in toUpdates)
                    {
                        this.Updates.Add(update);

                        SetupDescription? desc = update.PackageUpdateInformations.PackageDescription;
                        if (desc != null)
                        {
                            TraceAggregator.Current.WriteLine(
                                "Mise à jour trouvée sur le serveur : " +
                                    (desc.Title ?? "VIDE") +
                                    "; Id : " +
                                    (desc.Id?.ToString() ?? "VIDE") + "; " +
                                    $"Type : {desc.PackageDataType}; " + "Version : " +
                                    desc.Version + "; FullSetup : " +
                                    desc.FullSetup + "; Application compatible : " +
                                    desc.VersionMin + " <-> " +
                                    desc.VersionMax + "; Date de validité : " +
                                    desc.ValidityMinDate.ToShortDateString() + " <-> " +
                                    desc.ValidityMaxDate.ToShortDateString() + "; OS compatible : " +
                                    string.Join(",", desc.OSVersions));
                        }
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "C'est "
            + "une tentative en mode dégradé, tous les cas d'erreurs sont possible. De plus ne jamais lancer "
            + "d'exception, ca ne doit pas ecraser l'exception initalement retournee par la methode "
            + "InitializeAvailableUpdateListForGivenApplication.")]
        private static UpdaterParametersItem? TryForgeNewParamsWithLocalEquivalent(UpdaterParameters updaterParameters, DeploymentProviderInfos infos, UpdaterParametersItem? applicationToUpdate)
        {
            try
            {
                // Candidates match the installed application's name, ignoring case, and its
                // version after WithoutRevision is applied to both sides. An unparsable installed
                // version makes new Version throw, which the catch below absorbs.
                IEnumerable<UpdaterParametersItem>? parameters = updaterParameters
                .RegisteredApplications
                .Where(app => string.Equals(app.ApplicationName, infos.ApplicationInfos.ApplicationName, StringComparison.OrdinalIgnoreCase)
                && app.CurrentVersion.WithoutRevision() == new System.Version(infos.ApplicationInfos.Version).WithoutRevision());
                if (parameters.IsNotNullOrEmpty())
                {
                    // The first candidate is modified in place: it takes the client and service
                    // layer revisions from the local setup infos.
                    applicationToUpdate = parameters.First();
                    applicationToUpdate.ClientLayerRevision = infos.SetupInfos.ClientLayerRevision;
                    applicationToUpdate.ServicesLayerRevision = infos.SetupInfos.ServiceLayerRevision;

                    List<string> clients = new List<string>();
                    foreach (UpdaterParametersItem item in parameters)
                    {
                        // Collects client ids from every matching entry. Union removes duplicates,
                        // so ids {A,B} and {B,C} give {A,B,C}.
                        clients = clients.Union(item.ClientIds).ToList();
                    }

                    //Les clients ne peuvent que supprimés ou ajoutés
                    applicationToUpdate.ClientIds.Clear();
                    // The first candidate's client ids are replaced by that merged set.
                    clients.ForEach(id => applicationToUpdate.ClientIds.Add(id));

                    //Le model ID n'est peut être pas égaux par cause de patch intercalaire
                    applicationToUpdate.ModelIds.Add(infos.SetupInfos.ModeleId.ToString());
                }
            }
            catch (System.Exception exc)
            {
                // Errors are only traced, so this fallback never throws into the constructor.
                TraceAggregator.Current.WriteLine("An error occurred : impossible to create a parameter from local elements. : " + exc);
            }

            // Returns the argument unchanged (null from the constructor) when nothing matched. If
            // an exception is thrown after the first candidate is taken, it returns that
            // candidate, which may be only partly updated.
            return applicationToUpdate;
        }

        /// <summary>
        /// Skips PackageServiceUpdate packages, and the selector returns null for a pair whose key
        /// or value is null. Each remaining pair keeps the server's TransactionId, which is later
        /// used to notify failures.
        /// </summary>
        private static List<InternalPackageUpdateInfos> TransformToInternalPackageUpdate(Dictionary<
            USIDM.UpdateDescriptionV1,
            PackageUpdate> updates,
            bool preferHttpsDownload)
            => updates.Where(update => update.Value.PackageDescription.PackageDataType != SetupPackageType.PackageServiceUpdate).Choose(update =>
            {
                if (update.Key == null || update.Value == null)
                {
                    return null;
                }

                UpdateFileLocation? location = null;
                // HTTPS preference uses the description's direct HTTP URL with the FileByHttp
                // protocol. Otherwise the download service address is used with the Stream
                // protocol.
                if (preferHttpsDownload)
                {
                    location = new UpdateFileLocation { Protocol = FileTransferProtocol.FileByHttp, Address = update.Key.DirectDownloadHttpUrl.AbsoluteUri };
                }
                else
                {
                    location = new UpdateFileLocation { Protocol = FileTransferProtocol.Stream, Address = update.Key.DownloadService.AbsoluteUri };
                }

                return new InternalPackageUpdateInfos
                {
                    FileLocation = location,
                    PackageUpdateInformations = update.Value,
                    TransactionId = update.Key.TransactionId
                };
            }).ToList();

        /// <summary>
        /// Returns a new list holding only full setup packages, so changes to it do not touch
        /// Updates.
        /// </summary>
        public List<InternalPackageUpdateInfos> GetSetupUpdates()
         => Updates.Where<InternalPackageUpdateInfos>(update => update.PackageUpdateInformations.PackageDescription.PackageDataType.Equals(SetupPackageType.PackageSetup)).ToList();

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Critique")]
        public List<InternalPatchDescription> GetPatchUpdates()
            => Updates.Where(update => update.PackageUpdateInformations.PackageDescription.PackageDataType.Equals(SetupPackageType.PackageSetupPatch)).Choose(update => this.CreateOrDiscardPatchDescription(update)).ToList();

        private InternalPatchDescription? CreateOrDiscardPatchDescription(InternalPackageUpdateInfos update)
        {
            // Without package information there is nothing to describe, so the update is discarded
            // without tracing or notification.
            if (update.PackageUpdateInformations == null)
            {
                return null;
            }

            InternalPatchDescription description = new InternalPatchDescription
            {
                FileLocation = update.FileLocation,
                PackageUpdateInformations = update.PackageUpdateInformations,
                TransactionId = update.TransactionId
            };

            try
            {
                // Each value goes through Convert.ToInt32 with the invariant culture, so "42"
                // gives 42 and a null value gives 0. The client and services layers each get their
                // own three keys.
                description.ClientDescription = new LayerPatchDescription
                {
                    Revision = Convert.ToInt32(update.PackageUpdateInformations.Properties[UpdateProviderCentralizedServer.Key_ClientRevision], CultureInfo.InvariantCulture),
                    MinRevision = Convert.ToInt32(update.PackageUpdateInformations.Properties[UpdateProviderCentralizedServer.Key_ClientMinRevision], CultureInfo.InvariantCulture),
                    LastCompatibilityBreakingServicesRevision = Convert.ToInt32(update.PackageUpdateInformations.Properties[UpdateProviderCentralizedServer.Key_ClientBreakingRevision], CultureInfo.InvariantCulture)
                };

                description.ServiceDescription = new LayerPatchDescription
                {
                    Revision = Convert.ToInt32(update.PackageUpdateInformations.Properties[UpdateProviderCentralizedServer.Key_ServicesRevision], CultureInfo.InvariantCulture),
                    MinRevision = Convert.ToInt32(update.PackageUpdateInformations.Properties[UpdateProviderCentralizedServer.Key_ServicesMinRevision], CultureInfo.InvariantCulture),
                    LastCompatibilityBreakingServicesRevision = Convert.ToInt32(update.PackageUpdateInformations.Properties[UpdateProviderCentralizedServer.Key_ServicesBreakingRevision], CultureInfo.InvariantCulture)
                };
            }
            catch (System.Collections.Generic.KeyNotFoundException knfex)
            {
                // A missing key is traced and reported to the deployment service under the
                // update's transaction id, along with the exception's HResult, and the patch is
                // dropped.
                string message = GeneratePatchPropertiesErrorMessage(update);
                TraceAggregator.Current.WriteLine(message);
                DeploymentService.Notify(update.TransactionId, message, knfex.HResult);
                return null;
            }
            catch (Exception e)
            {
                // Any other failure, such as a value like "12a" that is not an integer or one too
                // large for Int32, is traced with the package id and reported with the full
                // exception text.
                TraceAggregator.Current.WriteLine("Erreur bloquante inattendue dans la récupération des données d'un patch pour le paquet : " + update.PackageUpdateInformations.PackageDescription.Id.GetValueOrDefault().ToString() + Environment.NewLine);
                DeploymentService.Notify(update.TransactionId, e.ToString(), e.HResult);
                return null;
            }

            return description;
        }

        /// <summary>
        /// Returns a new list holding only parameter packages.
        /// </summary>
        public List<InternalPackageUpdateInfos> GetParamsUpdates() => Updates.Where<InternalPackageUpdateInfos>(update => update.PackageUpdateInformations.PackageDescription.PackageDataType.Equals(SetupPackageType.PackageSetupParams)).ToList();

        /// <summary>
        /// Builds a multi-line message: the package id (an empty Guid if none), the six expected
        /// keys each on its own " - " line, then the keys actually received, or "Aucune" when
        /// Properties has none.
        /// </summary>
        private static string GeneratePatchPropertiesErrorMessage(InternalPackageUpdateInfos update)
        {
            return "Erreur bloquante sur la récupération de données non trouvées dans un patch pour le paquet : " +
                 update.PackageUpdateInformations.PackageDescription.Id.GetValueOrDefault().ToString() + Environment.NewLine
                + "Données attendues : " + Environment.NewLine + " - " +
                string.Join(Environment.NewLine + " - ",
                    new string[]
                    {
                                UpdateProviderCentralizedServer.Key_ClientRevision,
                                UpdateProviderCentralizedServer.Key_ClientMinRevision,
                                UpdateProviderCentralizedServer.Key_ClientBreakingRevision,
                                UpdateProviderCentralizedServer.Key_ServicesRevision,
                                UpdateProviderCentralizedServer.Key_ServicesMinRevision,
                                UpdateProviderCentralizedServer.Key_ServicesBreakingRevision
                    })
                + Environment.NewLine + Environment.NewLine + "Données reçues : " + Environment.NewLine + " - " +
                    (update.PackageUpdateInformations.Properties.Keys.IsEmpty()
                    ? "Aucune"
                    : (string.Join(Environment.NewLine + " - ", update.PackageUpdateInformations.Properties.Keys)));
        }
    }
}
