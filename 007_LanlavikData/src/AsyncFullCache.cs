using System.Collections.Generic;
using Lanlavik.Data.Internal;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// AsyncFullCache version that manages entities by technical key and business key.
    /// </summary>
    public class AsyncFullCache<TTechnicalKey, TBusinessKey, TEntity> : AsyncFullCache<TTechnicalKey, TEntity> where TEntity : class
    {
        #region Properties & Fields
        /// <summary>
        /// Overrides the base description with the three-type version; the base field stays null,
        /// so everything must go through this property.
        /// </summary>
        protected override ICacheDescription CacheDescription
        {
            get
            {
                // NB : on est obligé de retourner l'objet ICacheDescription pour que l'on ait a priori une indépendance entre l'implémentation de la classe
                // du Cache et celle de l'AsyncFullCache : ainsi on peut réaliser d'autres AsyncFullCache<TTechnicalKey, TBusinessKey, TEntity> (exemple asyncFullCacheWithDynamicAuthorization)
                // sans avoir besoin d'implémenter de nouvelles instance de Cache:
                if (_cacheDescription == null)
                {
                    _cacheDescription = new CacheDescription<TTechnicalKey, TBusinessKey, TEntity>(Scope);
                }
                return _cacheDescription;
            }
        }
        protected internal override ICache Cache
        {
            get
            {
                // Resolves the two-key cache; the base methods use it as well, since Cache is
                // virtual.
                return this.GetProvider<Cache<TTechnicalKey, TBusinessKey, TEntity>>(this.CacheDescription as CacheDescription<TTechnicalKey, TBusinessKey, TEntity>);
            }
        }
        private Cache<TTechnicalKey, TBusinessKey, TEntity> InnerCache
        {
            get
            {
                // The base class has its own InnerCache, and both return this same object through
                // the virtual Cache.
                return Cache as Cache<TTechnicalKey, TBusinessKey, TEntity>;
            }
        }
        protected override IAsyncCacheFillerDescription<TEntity> AsyncCacheFillerDescription
        {
            get
            {
                if (_cacheFillerDescription == null)
                {
                    // The filler fills the cache that is indexed by both keys, so business-key
                    // lookups see what the filler loaded.
                    _cacheFillerDescription = new AsyncCacheFillerDescription<TTechnicalKey, TBusinessKey, TEntity>(Scope, CacheDescription as CacheDescription<TTechnicalKey, TBusinessKey, TEntity>, CallBack);
                }
                return _cacheFillerDescription;
            }
        }
        private CacheDescription<TTechnicalKey, TBusinessKey, TEntity> _cacheDescription;
        private AsyncCacheFillerDescription<TTechnicalKey, TBusinessKey, TEntity> _cacheFillerDescription;
        #endregion

        #region Constructors
        public AsyncFullCache()
            : base()
        {
        }
        public AsyncFullCache(AsyncFullCacheCallBackHandler callBack, ObjectScope scope)
            : base(callBack, scope)
        {
        }
        #endregion

        #region Base methods override
        /// <summary>
        /// As in the base class, this does not check or wait for the fill.
        /// </summary>
        protected internal override IEnumerable<TEntity> InternalCacheValues()
        {
            return InnerCache.Values;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Obtenir une entité depuis le cache par sa clé métier.
        /// </summary>
        /// <param name="businessKey">Clé métier de l'entité.</param>
        /// <returns>Le résultat de l'opération.</returns>
        public BusinessResult<TEntity> TryGetByBusinessKey(TBusinessKey businessKey)
        {
            var br = new BusinessResult<TEntity>();

            // Same contract as the technical-key lookup: fill first, then null when the key is
            // missing.
            CheckAndFillCache(br);

            TEntity value;
            if (InnerCache.TryGetByBusinessKey(businessKey, out value))
            {
                br.Value = value;
            }
            else
            {
                br.Value = default(TEntity);
            }
            return br;
        }
        /// <summary>
        /// Ajout d'une entité avec sa clé technique et sa clé métier dans le cache
        /// </summary>
        /// <param name="technicalKey">Clé technique à affecter à l'entité</param>
        /// <param name="businessKey">Clé métier à affecter à l'entité</param>
        /// <param name="entity">Entité à ajouter au cache</param>
        public void Add(TTechnicalKey technicalKey, TBusinessKey businessKey, TEntity entity)
        {
            // Both keys are given explicitly; this add does not wait for a running fill.
            InnerCache.Add(technicalKey, businessKey, entity);
        }

        /// <summary>
        /// Indique si le cache contient une entité pour la clé métier passée en paramètre.
        /// </summary>
        /// <param name="businessKey">Clé métier à tester</param>
        /// <returns>Le résultat d'opération</returns>
        public BusinessResult<bool> ContainsByBusinessKey(TBusinessKey businessKey)
        {
            var br = new BusinessResult<bool>();

            CheckAndFillCache(br);

            br.Value = InnerCache.ContainsByBusinessKey(businessKey);
            return br;
        }
        /// <summary>
        /// Obtient un objet du cache à partir de sa clé métier.
        /// </summary>
        /// <param name="businessKey">Clé de l'objet à recuperer</param>
        /// <returns>Le résultat d'opération</returns>
        public BusinessResult<TEntity> GetByBusinessKey(TBusinessKey businessKey)
        {
            var br = new BusinessResult<TEntity>();

            CheckAndFillCache(br);

            br.Value = InnerCache.GetByBusinessKey(businessKey);
            return br;
        }
        /// <summary>
        /// Obtient une collection d'objet du cache à partir des clés métiers passées en paramètre. La collection des clés restantes est également disponible
        /// </summary>
        /// <param name="businessKeys">Liste des clés des objets à récupérer.</param>
        /// <param name="keysNotInCache">Liste des clés restantes.</param>
        /// <returns>Le résultat d'opération</returns>
        public BusinessResult<IEnumerable<TEntity>> GetByBusinessKeys(IEnumerable<TBusinessKey> businessKeys, out IEnumerable<TBusinessKey> keysNotInCache)
        {
            var br = new BusinessResult<IEnumerable<TEntity>>();

            CheckAndFillCache(br);

            IEnumerable<TEntity> resultFromCache;
            // Business keys without a match come back in keysNotInCache.
            InnerCache.GetByBusinessKeys(businessKeys, out resultFromCache, out keysNotInCache);
            br.Value = resultFromCache;

            return br;
        }
        /// <summary>
        /// Retrait d'une entité avec la clé métier passée en paramètre du cache
        /// </summary>
        /// <param name="businessKey">Clé métier de l'entité à retirer du cache</param>
        public void RemoveByBusinessKey(TBusinessKey businessKey)
        {
            // Waits for a running fill so that it cannot add the removed entity again.
            if (InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).IsRunning) InstanceFor<AsyncCacheFillerBase<TEntity>>(AsyncCacheFillerDescription).Wait(this);

            InnerCache.RemoveByBusinessKey(businessKey);
        }
        /// <summary>
        /// Obtient l'ensemble des clés métiers du cache
        /// </summary>
        public BusinessResult<IEnumerable<TBusinessKey>> BusinessKeys
        {
            get
            {
                var br = new BusinessResult<IEnumerable<TBusinessKey>>();
                CheckAndFillCache(br);
                br.Value = InnerCache.BusinessKeys;

                return br;
            }
        }
        public override System.Collections.IEnumerable Contents
        {
            get
            {
                // Yields the two-key cache as the single element.
                yield return InnerCache;
            }
        }
        #endregion
    }
}
