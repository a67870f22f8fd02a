/*
 * Asks the remote update service which updates exist for one installed application. GetUpdates
 * reloads the parameters file named by ApplicationsToUpdateFileName on each call and looks up the
 * entry for the given name and path. It turns that entry into request parameters and calls the
 * service only when at least one usable client id remains. Each description returned becomes an
 * UpdateDescription tied to the application path. Notify reports a transaction's outcome to the
 * same service. Service failures in both methods are written through the inherited Log delegate
 * rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;
using Lanlavik.ServiceModel;

namespace Lanlavik.UpdaterService.UpdateManager
{
    using System.Diagnostics.CodeAnalysis;
    using UpdateManager.Data;

    ///<summary>
    /// Provider de liste de mises à jour
    ///</summary>
    public class IsaUpdatesListProvider : UpdatesListProviderBase
    {

        #region fields

        /// <summary>
        /// Passed to UpdaterParameters in GetUpdates, so it must be set before the first search.
        /// </summary>
        private string _applicationsToUpdateFileName;

        #endregion

        #region properties

        /// <summary>
        /// Returns an empty collection, not null, when no entry matches, when no client id is
        /// usable or when the service call fails.
        /// </summary>
        public override Collection<UpdateDescription> GetUpdates(String applicationName, String applicationPath)
        {
            // Resolved from the ServiceProvider singleton on every call rather than kept in a
            // field.
            IUpdateServiceV1 service = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            Collection<UpdateDescription> updates = new Collection<UpdateDescription>();
            var updaterParameters = new UpdaterParameters(_applicationsToUpdateFileName);
            // Load reads the file on each call, so edits to it are picked up at the next search.
            updaterParameters.Load();
            UpdaterParametersItem applicationToUpdate = updaterParameters.Find(applicationName, applicationPath);

            if (applicationToUpdate != null)
            {
                GetUpdatesParamsV1 getUpdatesParams = GenerateGetUpdatesParameters(applicationToUpdate);

                // The count only includes non-empty ids, because GenerateGetUpdatesParameters
                // drops the others. An entry whose ids are only null or empty strings gives 0
                // here, and the search is skipped; that is logged only in debug mode.
                if (getUpdatesParams.ClientIds.Count > 0)
                {
                    InternalGetUpdates(service, updates, getUpdatesParams, applicationToUpdate.ApplicationPath);
                }
                else if (ServiceApplicationBase.IsDebugModeActivate())
                {
                    Log("Pas de recherche de mises à jour : aucun clientId \r\n");
                }
            }
            return updates;
        }

        /// <summary>
        /// Builds the request from one parameters entry. Mandatory is always true, while Optional
        /// follows RecommendedUpdates, so optional updates are asked for only when that flag is
        /// set.
        /// </summary>
        internal static GetUpdatesParamsV1 GenerateGetUpdatesParameters(UpdaterParametersItem applicationToUpdate)
        {
            GetUpdatesParamsV1 getUpdatesParams = new GetUpdatesParamsV1
            {
                ApplicationName = applicationToUpdate.ApplicationName,
                CurrentVersion = applicationToUpdate.CurrentVersion,
                Optional = applicationToUpdate.RecommendedUpdates,
                Mandatory = true,
                ClientLayerRevision = applicationToUpdate.ClientLayerRevision,
                ServicesLayerRevision = applicationToUpdate.ServicesLayerRevision,
                IdentificationKind = (int)applicationToUpdate.IdentificationKind,
                IsFah = applicationToUpdate.IsFah,
                FrameworkVersion = applicationToUpdate.FrameworkVersion,
            };

            // Null and empty ids are skipped so that GetUpdates' count check counts only ids the
            // service can use.
            foreach (string clientId in applicationToUpdate.ClientIds)
            {
                if (!String.IsNullOrEmpty(clientId))
                {
                    getUpdatesParams.ClientIds.Add(clientId);
                }
            }

            // ModelIds may be null and is then left empty; unlike client ids, its values are
            // copied without filtering.
            if (applicationToUpdate.ModelIds != null)
            {
                foreach (string modelId in applicationToUpdate.ModelIds)
                {
                    getUpdatesParams.ModelIds.Add(modelId);
                }
            }

            return getUpdatesParams;
        }

        public override string ApplicationsToUpdateFileName
        {
            get { return _applicationsToUpdateFileName; }
            set { _applicationsToUpdateFileName = value; }
        }

        #endregion

        #region Méthodes

        [SuppressMessage("Globalization", "CA1305:Spécifier IFormatProvider", Justification = "Suppression de masse")]
        private void InternalGetUpdates(IUpdateServiceV1 service, Collection<UpdateDescription> updates, GetUpdatesParamsV1 getUpdatesParams, string applicationPath)
        {
            // Each trace line starts with the managed thread id so that interleaved searches from
            // several threads can be told apart.
            Diagnostics.Trace.WriteLine(string.Format("{0} : Appel au service de téléchargement pour l'application {1} à {2}", System.Threading.Thread.CurrentThread.ManagedThreadId, getUpdatesParams?.ApplicationName ?? "[NULL]", applicationPath), Diagnostics.TraceLevel.Info);
            SimpleBusinessResult<UpdateDescriptionV1Collection> result;
            // A new updater header is generated for each call.
            AuthenticationHeaderV1 header = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();

            if (ServiceApplicationBase.IsDebugModeActivate())
                Log("Appel service de recherche des mises à jour \r\n");


            result = service.GetUpdates(header, getUpdatesParams);
            if (result.IsSuccess)
            {
                Diagnostics.Trace.WriteLine(string.Format("{0} : Succès de l'appel au service de téléchargement, {1} mise(s) à jour trouvée(s).", System.Threading.Thread.CurrentThread.ManagedThreadId, result.Value?.Count.ToString() ?? "[NULL]"), Diagnostics.TraceLevel.Info);

                // Each returned description is mapped one to one; ApplicationPaths gets a single
                // entry keyed by the application path, with the application name as its value.
                foreach (UpdateDescriptionV1 description in result.Value)
                    updates.Add(new UpdateDescription
                    {
                        FileName = description.FileName,
                        FileId = description.UpdateId,
                        Hash = description.Hash,
                        Address = description.Url,
                        TransactionId = description.TransactionId,
                        ApplicationPaths = new System.Collections.Generic.Dictionary<string, string> { { applicationPath, getUpdatesParams.ApplicationName } }
                    });
            }
            else
            {
                Diagnostics.Trace.WriteLine(string.Format("{0} : Echec de l'appel au service de téléchargement, Erreur : {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, result?.ErrorMessage ?? "NULL"), Diagnostics.TraceLevel.Info);
                // On failure nothing is added to updates, so the caller receives the empty
                // collection; the error message and id go to Log.
                Log("Erreur lors de la récupération de la liste des mises à jour : '{0}' ({1}) \r\n", result.ErrorMessage, result.ErrorId);
            }
        }

        /// <summary>
        /// Sends the outcome carried by updaterError for transactionId; a failed call is only
        /// logged and never thrown.
        /// </summary>
        public override void Notify(string transactionId, SimpleBusinessResult updaterError)
        {
            AuthenticationHeaderV1 header = AuthenticationHeaderFactoryV1.GenerateUpdaterHeader();
            IUpdateServiceV1 service = ServiceProvider.Instance.GetService<IUpdateServiceV1>();
            SimpleBusinessResult result;
            result = service.Notify(header, transactionId, updaterError);
            if (!result.IsSuccess)
            {
                Log("Erreur lors de la notification : '{0}' ({1} \r\n", result.ErrorMessage, result.ErrorId);
            }
        }

        #endregion Méthodes
    }
}
