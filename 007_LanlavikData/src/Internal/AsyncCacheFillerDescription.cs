using System;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Décrit une description de cache asynchrone.
    /// </summary>
    /// <typeparam name="TTechnicalKey">Type de la clef technique.</typeparam>
    /// <typeparam name="TEntity">Type du contenu du cache.</typeparam>
    internal class AsyncCacheFillerDescription<TTechnicalKey, TEntity> : AsyncCacheFillerDescriptionBase<TEntity, AsyncCacheFiller<TTechnicalKey, TEntity>> where TEntity : class
    {
        /// <summary>
        /// This adds nothing to the base class; it only fixes the filler type to the two-key form.
        /// </summary>
        public AsyncCacheFillerDescription(ObjectScope scope, CacheDescription<TTechnicalKey, TEntity> cacheDescription, AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler callBack)
            : base(scope, cacheDescription, callBack)
        {
        }
    }
}
