using System;
using System.Collections.Generic;
using Lanlavik.ComponentModel;
using Lanlavik.Threading;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Classe de base des AsyncCacheFiller.
    /// </summary>
    public abstract class AsyncCacheFillerBase : DescriptableObjectContextOwnerBase
    {
        /// <summary>
        /// Paramètre à passer au callback
        /// </summary>
        public object Parameter
        {
            get;
            protected set;
        }
    }
    public abstract class AsyncCacheFillerBase<TEntity> : AsyncCacheFillerBase where TEntity : class
    {
        /// <summary>
        /// Lance un thread pour alimenter le cache
        /// </summary>
        public void AsyncLoadCache(object originalSender=null)
        {
            AsyncLoadCache<object>(null, originalSender);
        }

        /// <summary>
        /// Lance un thread pour charger le cache
        /// </summary>
        /// <param name="parameter">Paramètre utilisé pour le chargement du cache</param>
        public void AsyncLoadCache<T>(T parameter, object originalSender=null)
        {
            // With no worker running, a new load starts at once. The cache is cleared first only
            // when a parameter is given.
            if (_worker == null)
            {
                if (parameter != null)
                {
                    ClearCache();
                }
                LaunchWorkerThread(parameter, originalSender);
                return;
            }
            // With a worker already running, a call without a parameter does nothing and lets the
            // current load go on. A call with a parameter waits for it to end, then clears the
            // cache and reloads.
            if (parameter != null)
            {
                Wait(this);
                ClearCache();
                LaunchWorkerThread(parameter, originalSender);
            }
        }

        /// <summary>
        /// Gets or sets le descriptor du cache.
        /// </summary>
        internal ICacheDescription CacheDescription
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets la callback.
        /// </summary>
        internal AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler CallBack
        {
            get;
            set;
        }

        /// <summary>
        /// Méthode de callback du Worker.
        /// </summary>
        /// <param name="currentContext">the current context.</param>
        /// <returns>Resultat de l'exécution.</returns>
        private BusinessResult<List<TEntity>> WorkerCallBack(IObjectProvider currentContext)
        {
            return CallBack(new AsyncFullCacheCallBackEventArgs(currentContext));
        }

        #region Private methods

        /// <summary>
        /// Méthode privée de lancement du worker
        /// </summary>
        private void LaunchWorkerThread<T>(T parameter, object originalSender = null)
        {
            Parameter = parameter;
            // The callback receives this filler as its object provider, which is how it reaches
            // Parameter.
            _worker = new AsyncWorker<BusinessResult<List<TEntity>>>(() => { return WorkerCallBack(this); });
            _worker.Finished += new EventHandler(_worker_Finished);
            _worker.Start(originalSender);
        }

        /// <summary>
        /// Gestionnaire de l'événement Finished.
        /// </summary>
        /// <param name="sender">Expediteur.</param>
        /// <param name="e">Parametres de l'evenement.</param>
        void _worker_Finished(object sender, EventArgs e)
        {
            // This is double-checked under the lock so that completion is handled only once,
            // whether it comes from the worker event or from a direct call to Wait or Finished.
            if (!_finishedStarted)
            {
                lock (_lock)
                {
                    if (!_finishedStarted)
                    {
                        _finishedStarted = true;
                        try
                        {
                            if (_worker != null)
                            {
                                // Removing a new delegate works because delegate equality compares
                                // the target and the method.
                                _worker.Finished -= new EventHandler(_worker_Finished);
                            }
                            WorkerFinished();
                        }
                        finally
                        {
                            // The flag is reset in finally so that a later worker can complete.
                            // The temporary cache is unregistered even if filling throws.
                            _finishedStarted = false;
                            CacheHelper.UnregisterTemporaryCache(sender as ICache);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Traite la fin du worker
        /// </summary>
        private void WorkerFinished()
        {
            lock (_lock)
            {
                if (_worker != null)
                {
                    //Mise à jour du cache
                    if (CacheState==CacheState.Partial &&
                        _worker.Error == null && _worker.Result.IsSuccess)
                    {
                        FillCache(_worker.Result.Value);
                    }
                    // Clearing the worker lets the next AsyncLoadCache start a new thread.
                    _worker = null;
                }
            }
        }

        /// <summary>
        /// Met à jour les informations sur le cache.
        /// </summary>
        /// <param name="list">Liste des elements à mettre en cache.</param>
        private void FillCache(List<TEntity> list)
        {
            //Mise à jour du cache
            InternalFillCache(list);
            // The state turns Complete only after the entries have been added.
            CacheState = CacheState.Complete;
        }
        /// <summary>
        /// Réinitiliaser le cache et l'état.
        /// </summary>
        private void ClearCache()
        {
            InternalClearCache();
            // The state goes back to Partial so that the next worker result will be applied.
            InitializeState();
        }

        #endregion // Private methods

        /// <summary>
        /// Gestionnaire de l'événement Finished.
        /// </summary>
        /// <param name="sender">Expediteur.</param>
        internal void Finished(object sender)
        {
            _worker_Finished(sender,EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets signale l'état du cache.
        /// </summary>
        protected abstract CacheState CacheState
        {
            get;
            set;
        }

        /// <summary>
        /// Ajoute les elements dans le cache.
        /// </summary>
        /// <param name="list">The list.</param>
        protected abstract void InternalFillCache(List<TEntity> list);

        /// <summary>
        /// Réinitialiser le contenu du cache.
        /// </summary>
        protected abstract void InternalClearCache();

        /// <summary>
        ///  Charge le cache s'il n'est pas chargé complètement 
        /// </summary>
        public void CheckAndFillCache(BusinessResult businessResult)
        {
            // A Complete cache returns at once and adds nothing to businessResult.
            if (this.CacheState == Lanlavik.Data.CacheState.Complete)
            {
                return;
            }
            // The worker's Finished handler fills the cache under the same lock, so the two fills
            // cannot run at once; the state is checked again once the lock is held.
            lock (_lock)
            {
            if (this.CacheState == Lanlavik.Data.CacheState.Complete)
            {
                return;
            }
            //Utilisation du Worker s'il existe et sinon sans le worker
            //Ceci permet de travailler indifferemment en mode déconnecté ou connecté
            //Et de s'affranchir du mode de fonctionnement du cache avec worker ou non.
            if (_worker != null)
            {
                // After waiting, the result is applied here directly, and WorkerFinished later
                // skips it because the state is then Complete.
                _worker.Wait();
                if (_worker.Error != null)
                {
                    //Erreur technique
                    businessResult.AddError(BusinessErrorKinds.IORef.ThrownError, _worker.Error.Message);
                    // On a technical error the worker's result is still merged, but the cache is
                    // never filled.
                    businessResult.Merge(_worker.Result);
                }
                else
                {
                    businessResult.Merge(_worker.Result);
                    // This tests the whole accumulated result, so an error the caller had already
                    // recorded also stops the fill.
                    if (businessResult.IsSuccess)
                    {
                        FillCache(_worker.Result.Value);
                    }
                }
            }
            else //Sans Worker
            {
                //===================================================
                //
                // PAS DE TRANSACTION AU NIVEAU PRISE DE DONNEES ICI
                //
                //===================================================
                BusinessResult<List<TEntity>> result = WorkerCallBack(this);
                if (result.IsSuccess)
                {
                    //Mise à jour du cache
                    this.FillCache(result.Value);
                }
                businessResult.Merge(result);
            }
            }
        }

        /// <summary>
        /// Est En cours de chargement ?
        /// </summary>
        public bool IsRunning
        {
            // A worker that has finished but not yet been cleared counts as not running.
            get { return _worker != null && _worker.IsRunning; }
        }

        /// <summary>
        /// Attendre la fin du traitement.
        /// </summary>
        public void Wait(object sender)
        {
            if (_worker != null)
            {
                _worker.Wait();
                Finished(sender);
            }
        }

        /// <summary>
        /// Initialisation de l'état du cache
        /// </summary>
        internal void InitializeState()
        {
            // Resetting the flag here allows completion to be handled again after a reset.
            CacheState = CacheState.Partial;
            _finishedStarted = false;
        }

        #region Fields

        /// <summary>
        /// Object servant à synchroniser les accès concurrents 
        /// à la construction du cache.
        /// </summary>
        private readonly object _lock = new object();
        AsyncWorker<BusinessResult<List<TEntity>>> _worker;
        /// <summary>
        /// Indique que le finish de l'AsyncWorker est déclenché
        /// </summary>
        bool _finishedStarted;
        #endregion
    }
}
