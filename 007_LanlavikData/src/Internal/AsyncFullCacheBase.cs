namespace Lanlavik.Data.Internal
{
    using System.Collections;
    using System.Collections.Generic;

    using Lanlavik.ComponentModel;
    using Lanlavik.ComponentModel.Internal;

    /// <summary>The Base object to use to store object like a cache. It exposes a list of the object store in the cache.</summary>
    /// <typeparam name="TEntity">The type of the object to store in the cache.</typeparam>
    public abstract class AsyncFullCacheBase<TEntity> : DescriptableObjectContextOwnerBase, IDescriptableObject, ICache where TEntity : class
    {
        #region Delegates

        /// <summary>Represents the method to call in order to fill the cache.</summary>
        /// <param name="e">The event was parameter( the call back).</param>
        /// <returns>The cache values.</returns>
        public delegate BusinessResult<List<TEntity>> AsyncFullCacheCallBackHandler(AsyncFullCacheCallBackEventArgs e);

        #endregion

        #region Public Properties

        /// <summary>Gets all the values of the cache.</summary>
        /// <returns>The cache values.</returns>
        public BusinessResult<IEnumerable<TEntity>> Values
        {
            // Each read builds a new result. The check and fill step runs first, so any business
            // messages it records are in the result before the values are read.
            get
            {
                BusinessResult<IEnumerable<TEntity>> result = new BusinessResult<IEnumerable<TEntity>>();
                this.CheckAndFillCache(result);

                // The values are read even when the check recorded problems, so callers must look
                // at the result as well as at Value.
                result.Value = this.InternalCacheValues();
                return result;
            }
        }

        internal AsyncFullCacheCallBackHandler CallBack { get; set; }

        internal ObjectScope Scope { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>Clears the cache.</summary>
        public abstract void Clear();

        #endregion

        #region ICache Members

        /// <summary>Gets the contents of the cache.</summary>
        public abstract IEnumerable Contents { get; }

        #endregion

        #region Methods

        /// <summary>Gets the async cache filler description.</summary>
        /// <value>The async cache filler description.</value>
        protected abstract IAsyncCacheFillerDescription<TEntity> AsyncCacheFillerDescription { get; }

        /// <summary>Gets the cache values without checks.</summary>
        /// <returns>The cache values.</returns>
        protected internal abstract IEnumerable<TEntity> InternalCacheValues();

        #endregion

        /// <summary>Initializes a new instance of the <see cref="AsyncFullCacheBase{TEntity}"/> class.</summary>
        public AsyncFullCacheBase()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="AsyncFullCacheBase{TEntity}"/> class.</summary>
        /// <param name="callBack">The instance callBack delegate to populate cache.</param>
        /// <param name="scope">The instance scope.</param>
        public AsyncFullCacheBase(AsyncFullCacheCallBackHandler callBack, ObjectScope scope)
        {
            this.CallBack = callBack;
            this.Scope = scope;
        }

        /// <summary>Loads de cache.</summary>
        /// <remarks>To use when loading time of cache causing display problem.</remarks>
        public virtual void PreloadAsync()
        {
            // The typed null picks the generic overload with T as object, so both preload paths
            // take the same route.
            object nullParameters = null;
            this.PreloadAsync(nullParameters);
        }

        /// <summary>Loads de cache.</summary>
        /// <typeparam name="T">The type of paramaters</typeparam>
        /// <param name="parameters">parameters to pass to the AsyncLoadCache method .</param>
        /// <remarks>To use when loading time of cache causing display problem.</remarks>
        public virtual void PreloadAsync<T>(T parameters)
        {
            // we register this cache to execute the async part of the preload
            CacheHelper.RegisterTemporaryCache(this);

            // We call the AsyncLoad method of the AsyncCacheFiller
            this.InstanceFor(this.AsyncCacheFillerDescription).AsyncLoadCache(parameters, this);
        }

        /// <summary>Checks the cache to raise an exception if the cache is not loaded and if not loaded call the call back.</summary>
        /// <param name="businessResult">The instance business result to fill.</param>
        protected virtual void CheckAndFillCache(BusinessResult businessResult)
        {
            // The filler comes from the scope through InstanceFor, so Values, PreloadAsync and
            // Wait all work on the same filler instance for this cache.
            this.InstanceFor(this.AsyncCacheFillerDescription).CheckAndFillCache(businessResult);
        }

        /// <summary>Waits the end of the cache filling if not loaded.</summary>
        public virtual void Wait()
        {
            this.InstanceFor(this.AsyncCacheFillerDescription).Wait(this);
        }

        /// <summary>Unregister the description of the cache.</summary>
        public virtual void UnregisterDescription()
        {
            // Both descriptions are checked for null on their own, so a cache that has only one of
            // them can still unregister it.
            if (this.AssociatedDescription != null)
            {
                ObjectDescriptionHelper.UnregisterDescription(this.AssociatedDescription);
            }

            if (this.AsyncCacheFillerDescription != null)
            {
                ObjectDescriptionHelper.UnregisterDescription(this.AsyncCacheFillerDescription);
            }
        }
    }
}
