namespace Lanlavik.Data.Internal
{
    using Lanlavik.ComponentModel;
    using Lanlavik.Data;

    /// <summary>
    /// Concrete filler description that ties a keyed cache description to its filler type. It adds
    /// nothing to the base, and only fixes the filler as AsyncCacheFiller over the same three type
    /// arguments.
    /// </summary>
    internal class AsyncCacheFillerDescription<TTechnicalKey, TBusinessKey, TEntity> : AsyncCacheFillerDescriptionBase<TEntity, AsyncCacheFiller<TTechnicalKey, TBusinessKey, TEntity>> where TEntity : class
    {
        /// <summary>Initializes a new instance of the <see cref="AsyncCacheFillerDescription{TTechnicalKey,
        ///     TBusinessKey,
        ///     TEntity}"/> class.</summary>
        /// <param name="scope">The scope of the object created from the description.</param>
        /// <param name="cacheDescription">The cache description.</param>
        /// <param name="callBack">The call back methode to call when the cache fill.</param>
        public AsyncCacheFillerDescription(ObjectScope scope, CacheDescription<TTechnicalKey, TBusinessKey, TEntity> cacheDescription, AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler callBack) : base(scope, cacheDescription, callBack)
        {
        }
    }
}
