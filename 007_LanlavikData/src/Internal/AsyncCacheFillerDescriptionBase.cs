/*
 * Describes how to build an async cache filler. The description keeps the cache description and
 * the fill callback passed to its constructor, and the object description machinery calls
 * CreateInstance to get a new filler that carries both.
 */
namespace Lanlavik.Data.Internal
{
    using Lanlavik.ComponentModel;
    using Lanlavik.ComponentModel.Internal;
    using Lanlavik.Data;

    internal abstract class AsyncCacheFillerDescriptionBase<TEntity, TAsyncCacheFiller> : ObjectDescriptionBase<TAsyncCacheFiller>, IAsyncCacheFillerDescription<TEntity> where TEntity : class where TAsyncCacheFiller : AsyncCacheFillerBase<TEntity>, new()
    {
        #region Fields

        private readonly ICacheDescription _cacheDescription;

        private readonly AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler _callBack;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="AsyncCacheFillerDescriptionBase{TEntity,
        ///     TAsyncCacheFiller}"/> class.</summary>
        /// <param name="scope">The scope.</param>
        /// <param name="cacheDescription">The cache description.</param>
        /// <param name="callBack">The call back handler.</param>
        public AsyncCacheFillerDescriptionBase(ObjectScope scope, ICacheDescription cacheDescription, AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler callBack) : base(scope)
        {
            _callBack = callBack;
            _cacheDescription = cacheDescription;
        }

        #endregion

        #region Methods

        /// <summary>Creates the instance.</summary>
        /// <returns>The instance created.</returns>
        protected override TAsyncCacheFiller CreateInstance()
        {
            // The new() constraint on TAsyncCacheFiller allows this parameterless construction.
            // The two properties are set before the filler is returned, so every filler made from
            // one description shares the same cache description and callback.
            TAsyncCacheFiller result = new TAsyncCacheFiller();
            result.CacheDescription = _cacheDescription;
            result.CallBack = _callBack;
            return result;
        }

        #endregion
    }
}
