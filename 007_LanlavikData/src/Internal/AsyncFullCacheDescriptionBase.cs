namespace Lanlavik.Data.Internal
{
    using Lanlavik.ComponentModel;
    using Lanlavik.ComponentModel.Internal;

    /// <summary>The description to use to generate all be instance of type <see cref="AsyncFullCacheBase{TEntity}"/></summary>
    /// <typeparam name="TEntity">The type of the object to store in the cache.</typeparam>
    /// <typeparam name="TAsyncFullCache">The type of the cache to create.</typeparam>
    public abstract class AsyncFullCacheDescriptionBase<TEntity, TAsyncFullCache> : ObjectDescriptionBase<TAsyncFullCache> where TAsyncFullCache : AsyncFullCacheBase<TEntity>, new() where TEntity : class
    {
        #region Fields

        /// <summary>
        /// This callback is passed to every cache this description creates.
        /// </summary>
        private readonly AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler _callBack;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="AsyncFullCacheDescriptionBase{TEntity,
        ///     TAsyncFullCache}"/> class.</summary>
        /// <param name="scope">The scope.</param>
        /// <param name="callBack">The call back delegate .</param>
        public AsyncFullCacheDescriptionBase(ObjectScope scope, AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler callBack) : base(scope)
        {
            _callBack = callBack;
        }

        #endregion

        #region Methods

        /// <summary>Creates the instance.</summary>
        /// <returns>The instance created.</returns>
        protected override TAsyncFullCache CreateInstance()
        {
            // Caches are built with the parameterless constructor. The callback and scope are then
            // set afterwards, matching the two-argument constructor of AsyncFullCacheBase.
            TAsyncFullCache result = new TAsyncFullCache();
            result.CallBack = _callBack;
            // The cache takes the scope of this description, so the cache and its description
            // share one lifetime rule.
            result.Scope = this.Scope;
            return result;
        }

        #endregion
    }
}
