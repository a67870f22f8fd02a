using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Classe de cache asynchrone.
    /// </summary>
    /// <typeparam name="TTechnicalKey">Type de la clef technique.</typeparam>
    /// <typeparam name="TBusinessKey">Type de la clef métier.</typeparam>
    /// <typeparam name="TEntity">Type du contenu du cache.</typeparam>
    internal class AsyncCacheFiller<TTechnicalKey, TBusinessKey, TEntity> : AsyncCacheFiller<TTechnicalKey, TEntity> where TEntity : class
    {
        /// <summary>
        /// Gets cache.
        /// </summary>
        public Cache<TTechnicalKey, TBusinessKey, TEntity> Cache 
        { 
            get
            {
                // The cache is looked up again on every access. If the description is not of the
                // three-type form, the cast gives null and InstanceFor receives null.
                return this.InstanceFor(this.CacheDescription as CacheDescription<TTechnicalKey, TBusinessKey, TEntity>);
            }
        }

        /// <summary>
        /// Gets or sets signale l'état du cache.
        /// </summary>
        protected override CacheState CacheState
        {
            get
            {
                // The state is kept on the cache object, not on the filler, so every filler of the
                // same cache sees the same state.
                return Cache.State;
            }
            set
            {
                Cache.State = value;
            }
        }

        /// <summary>
        /// Ajoute les elements dans le cache.
        /// </summary>
        /// <param name="list">The list.</param>
        protected override void InternalFillCache(List<TEntity> list)
        {
            Cache.Add(list);
        }

        /// <summary>
        /// Réinitialiser le contenu du cache.
        /// </summary>
        protected override void InternalClearCache()
        {
            Cache.Clear();
        }
    }
    /// <summary>
    /// Classe de cache asynchrone.
    /// </summary>
    /// <typeparam name="TTechnicalKey">Type de la clef technique.</typeparam>
    /// <typeparam name="TEntity">Type du contenu du cache.</typeparam>
    internal class AsyncCacheFiller<TTechnicalKey, TEntity> : AsyncCacheFillerBase<TEntity> where TEntity : class
    {
        /// <summary>
        /// Gets cache.
        /// </summary>
        public Cache<TTechnicalKey, TEntity> Cache
        {
            get
            {
                // The cache is looked up again on every access. If the description is not of the
                // two-type form, the cast gives null and InstanceFor receives null.
                return this.InstanceFor(this.CacheDescription as CacheDescription<TTechnicalKey, TEntity>);
            }
        }
        /// <summary>
        /// Gets or sets signale l'état du cache.
        /// </summary>
        protected override CacheState CacheState
        {
            get
            {
                // The state is kept on the cache object itself, so it is shared with everything
                // else that uses this cache.
                return Cache.State;
            }
            set
            {
                Cache.State = value;
            }
        }

        /// <summary>
        /// Ajoute les elements dans le cache.
        /// </summary>
        /// <param name="list">The list.</param>
        protected override void InternalFillCache(List<TEntity> list)
        {
            // The entries are added to what is already there; only ClearCache empties the cache
            // first.
            Cache.Add(list);
        }

        /// <summary>
        /// Réinitialiser le contenu du cache.
        /// </summary>
        protected override void InternalClearCache()
        {
            Cache.Clear();
        }
    }
}
