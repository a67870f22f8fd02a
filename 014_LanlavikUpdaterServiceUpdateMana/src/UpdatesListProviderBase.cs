/*
 * Abstract base for update list providers. GetUpdates lists the updates for one application,
 * Notify reports a transaction's outcome, and ApplicationsToUpdateFileName names the parameters
 * file a provider reads.
 */
using System;
using System.Collections.ObjectModel;
using Lanlavik.Data.Deployment;

namespace Lanlavik.UpdaterService.UpdateManager
{
    public abstract class UpdatesListProviderBase
    {
        #region fields

        /// <summary>
        /// Invoked directly by derived classes to report errors, so it must be assigned within the
        /// assembly before a provider logs anything.
        /// </summary>
        internal LogDelegate Log;

        #endregion

        #region properties
        public abstract Collection<UpdateDescription> GetUpdates(String applicationName, String applicationPath);

        public abstract string ApplicationsToUpdateFileName { get; set; }

        #endregion

        #region methodes

        public abstract void Notify(String transactionId, Lanlavik.Data.SimpleBusinessResult updaterError);

        #endregion methodes
    }
}
