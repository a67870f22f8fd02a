using System;
using System.Collections;
using System.Collections.Generic;
using Lanlavik.Data.Internal;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    #region AsyncFullCache Class

    /// <summary>
    /// Gestion de cache pour lequel le chargement des entitées est réalisé de manière asynchrone
    /// </summary>
    public class AsyncFullCache<TTechnicalKey, TEntity> : AsyncFullCacheBase<TEntity> where TEntity : class
    {
        #region Imports

        /// <summary>
        /// Created lazily and kept in a field so that Cache and AsyncCacheFillerDescription always
        /// share one description instance, which means the same provider.
        /// </summary>
        protected virtual ICacheDescription CacheDescription
        {
            get
            {
                // NB : on est obligé de retourner l'objet ICacheDescription pour que l'on ait a priori une indépendance entre l'implémentation de la classe
                // du Cache et celle de l'AsyncFullCache : ainsi on peut réaliser d'autres AsyncFullCache<TTechnicalKey, ....., TEntity> (exemple asyncFullCacheWithDynamicAuthorization)
                // sans avoir besoin d'implémenter de nouvelles instance de Cache:
                if (_cacheDescription == null)
                {
                    // Scope must already be set when this runs; the description keeps the scope
                    // that was current on first access.
                    _cacheDescription = new CacheDescription<TTechnicalKey, TEntity>(Scope);
                }
                return _cacheDescription;
            }
        }

        protected internal virtual ICache Cache
        {
            get
            {
                // The provider is resolved on each access instead of being stored, so the instance
                // always comes from the provider registry for this description.
                return this.GetProvider<Cache<TTechnicalKey, TEntity>>(this.CacheDescription as CacheDescription<TTechnicalKey, TEntity>);
            }
        }
        protected override IAsyncCacheFillerDescription<TEntity> AsyncCacheFillerDescription
        {
            get
            {
                if (_cacheFillerDescription == null)
                {
                    // The filler description wraps the same cache description, so the background
                    // filler writes into the very cache this class reads.
                    _cacheFillerDescription = new AsyncCacheFillerDescription<TTechnicalKey, TEntity>(Scope, this.CacheDescription as CacheDescription<TTechnicalKey, TEntity>, CallBack);
                }
                return _cacheFillerDescription;
            }
        }
        private Cache<TTechnicalKey, TEntity> InnerCache
        {
            get
            {
                // Returns null if a derived class overrides Cache with another type, and every
                // InnerCache call below would then throw.
                return Cache as Cache<TTechnicalKey, TEntity>;
            }
        }
        #endregion

        #region Fields
        private CacheDescription<TTechnicalKey, TEntity> _cacheDescription;
        private AsyncCacheFillerDescription<TTechnicalKey, TEntity> _cacheFillerDescription;

        #endregion

        #region Constructors
        public AsyncFullCache()
        {
        }
        public AsyncFullCache(AsyncFullCacheCallBackHandler callBack, ObjectScope scope)
            : base(callBack, scope)
        {
        }
        #endregion

        #region Base methods override
        /// <summary>
        /// Reads the values directly without CheckAndFillCache, so the result can be partial while
        /// a fill is running.
        /// </summary>
        protected internal override IEnumerable<TEntity> InternalCacheValues()
        {
            return InnerCache.Values;
        }
        #endregion

        #region Methods
        public AsyncCacheState State
        {
            get
            {
                // Any cache state other than Complete is reported as Partial.
                switch (InnerCache.State)
                {
                    case CacheState.Partial:
                        return AsyncCacheState.Partial;
                    case CacheState.Complete:
                        return AsyncCacheState.Complete;
                    default:
                        return AsyncCacheState.Partial;
                }
            }
            set
            {
                switch (value)
                {
                    case AsyncCacheState.Partial:
                        InnerCache.State = CacheState.Partial;
                        break;
                    case AsyncCacheState.Complete:
                        InnerCache.State = CacheState.Complete;
                        break;
                    // Unknown values are ignored silently and the cache state stays as it was.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Obtenir une entité depuis le cache par sa clé technique.
        /// </summary>
        /// <param name="technicalKey">Clé technique de l'entité.</param>
        /// <returns>Le résultat de l'opération.</returns>
        public BusinessResult<TEntity> TryGetByTechnicalKey(TTechnicalKey technicalKey)
        {
            var br = new BusinessResult<TEntity>();

            // Triggers or waits for the background fill before the lookup; problems from the fill
            // are recorded in br.
            CheckAndFillCache(br);

            TEntity value;
            if (InnerCache.TryGetByTechnicalKey(technicalKey, out value))
            {
                br.Value = value;
            }
            else
            {
                // A missing key gives null, never an exception; callers must test the value.
                br.Value = default(TEntity);
            }
            return br;
        }
        /// <summary>
        /// Obtient l'ensemble des clés technique du cache
        /// </summary>
        public BusinessResult<IEnumerable<TTechnicalKey>> TechnicalKeys
        {
            get
            {
                var br = new BusinessResult<IEnumerable<TTechnicalKey>>();
                CheckAndFillCache(br);
                br.Value = InnerCache.TechnicalKeys;

                return br;
            }
        }
        public override System.Collections.IEnumerable Contents
        {
            get
            {
                // Returns the inner cache itself as the single element, not the entities.
                yield return InnerCache;
            }
        }
        /// <summary>
        /// Supprime l'ensemble des items dans le cache
        /// et réinitialise l'état du chargement asynchrone.
        /// </summary>
        public override void Clear()
        {
            // Waits for a running fill to end first; otherwise the filler could add entities again
            // after the clear.
            if (InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).IsRunning) InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).Wait(this);

            Cache.Clear();
            // The filler state is reset after the clear, so the next read starts a full reload.
            InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).InitializeState();
        }
        /// <summary>
        /// Indique si le cache contient une entité pour la clé technique passée en paramètre.
        /// </summary>
        /// <param name="technicalKey">Clé technique à tester</param>
        /// <returns>Le résultat d'opération</returns>
        public BusinessResult<bool> ContainsByTechnicalKey(TTechnicalKey technicalKey)
        {
            var br = new BusinessResult<bool>();

            CheckAndFillCache(br);

            br.Value = InnerCache.ContainsByTechnicalKey(technicalKey);
            return br;
        }

        /// <summary>
        /// Obtient un objet du cache à partir de sa clé technique.
        /// </summary>
        /// <param name="technicalKey">Clé de l'objet à recuperer</param>
        /// <returns>Le résultat d'opération</returns>
        public BusinessResult<TEntity> GetByTechnicalKey(TTechnicalKey technicalKey)
        {
            var br = new BusinessResult<TEntity>();

            CheckAndFillCache(br);

            // Unlike TryGetByTechnicalKey, a missing key is left to the inner cache's
            // GetByTechnicalKey to handle.
            br.Value = InnerCache.GetByTechnicalKey(technicalKey);
            return br;
        }

        /// <summary>
        /// Obtient une collection d'objet du cache à partir des clés technique passées en paramètre. La collection des clés restantes est également disponible
        /// </summary>
        /// <param name="technicalKeys">Liste des clés des objets à récupérer.</param>
        /// <param name="keysNotInCache">Liste des clés restantes.</param>
        /// <returns>Le résultat d'opération</returns>
        public BusinessResult<IEnumerable<TEntity>> GetByTechnicalKeys(IEnumerable<TTechnicalKey> technicalKeys, out IEnumerable<TTechnicalKey> keysNotInCache)
        {
            var br = new BusinessResult<IEnumerable<TEntity>>();

            CheckAndFillCache(br);

            IEnumerable<TEntity> resultFromCache;
            // The input keys are split between found entities and keysNotInCache, so the caller
            // can load the rest from the database.
            InnerCache.GetByTechnicalKeys(technicalKeys, out resultFromCache, out keysNotInCache);
            br.Value = resultFromCache;

            return br;
        }

        /// <summary>
        /// Retrieve an entity in cache according to its primary key only if the filling process is completed. Else an empty business result is returned.
        /// </summary>
        /// <param name="technicalKey">Key of the entity to retrieve from the cache.</param>
        /// <returns>A business result containing the entity or empty</returns>
        internal BusinessResult<TEntity> GetByTechnicalKeyOnlyIfCompleted(TTechnicalKey technicalKey)
        {
            var outputBr = new BusinessResult<TEntity>();

            // Never waits and never starts a fill: while one is running, an empty result without
            // value or error is returned.
            if (!InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).IsRunning)
            {
                outputBr = FillBrWithCacheValue(technicalKey, outputBr);
            }
            return outputBr;
        }

        /// <summary>
        /// Remplit le businessResult en entrée avec la valeur en cache à partir de sa clé
        /// </summary>
        private BusinessResult<TEntity> FillBrWithCacheValue(TTechnicalKey technicalKey, BusinessResult<TEntity> businessResult)
        {
            try
            {
                // A missing key surfaces here as an ArgumentException, which is turned into an
                // EmptyResult error.
                businessResult.Value = InnerCache.GetByTechnicalKey(technicalKey);
            }
            catch (ArgumentException e)
            {
                businessResult.AddError(BusinessErrorKinds.Rule.EmptyResult, e.Message);
            }
            return businessResult;
        }

        /// <summary>
        /// Ajoute une entité dans le cache
        /// </summary>
        /// <param name="entity">Entité à ajouter au cache</param>
        public void Add(TEntity entity)
        {
            // Adds do not wait for a running fill, unlike removals.
            InnerCache.Add(entity);
        }

        /// <summary>
        /// Ajoute un groupe d'entité dans le cache
        /// </summary>
        /// <param name="entities">Entité à ajouter au cache</param>
        public void Add(IEnumerable<TEntity> entities)
        {
            InnerCache.Add(entities);
        }

        /// <summary>
        /// Ajout d'une entité avec sa clé technique dans le cache
        /// </summary>
        /// <param name="technicalKey">Clé primaire à affecter à l'entité</param>
        /// <param name="entity">Entité à ajouter au cache</param>
        public void Add(TTechnicalKey technicalKey, TEntity entity)
        {
            InnerCache.Add(technicalKey, entity);
        }

        /// <summary>
        /// Retrait d'une entité passée en paramètre du cache
        /// </summary>
        /// <param name="entity">Entité à retirer du cache</param>
        public void Remove(TEntity entity)
        {
            // Waits for the filler so that it cannot put back the entity that is removed here.
            if (InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).IsRunning) InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).Wait(this);

            InnerCache.Remove(entity);
        }

        /// <summary>
        /// Retrait d'une entité avec la clé technique passée en paramètre du cache
        /// </summary>
        /// <param name="technicalKey">Clé primaire de l'entité à retirer du cache</param>
        public void RemoveByTechnicalKey(TTechnicalKey technicalKey)
        {
            if (InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).IsRunning) InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).Wait(this);

            InnerCache.RemoveByTechnicalKey(technicalKey);
        }
        #endregion
    }
    #endregion AsyncFullCache Class

    #region Description Class
    public class AsyncFullCacheDescription<TTechnicalKey, TEntity> : AsyncFullCacheDescriptionBase<TEntity, AsyncFullCache<TTechnicalKey, TEntity>>
        where TEntity : class
    {
        public AsyncFullCacheDescription(ObjectScope scope, AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler callBack)
            : base(scope, callBack)
        { }
    }
    #endregion
}
