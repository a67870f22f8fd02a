using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Lanlavik.Data
{
    #region CacheDescriptionFactory

    ///<summary>
    /// Description of a type of cache, based on generic cache caracteristics
    /// </summary>
    ///<typeparam name="TTechnicalKey">Type of the unique identifier used by the cache</typeparam>
    ///<typeparam name="TEntity">type of the cache entity</typeparam>
    public class CacheDescription<TTechnicalKey, TEntity>
        : ComponentModel.Internal.ObjectDescriptionBase<Cache<TTechnicalKey, TEntity>>, Internal.ICacheDescription<TTechnicalKey, TEntity>
        where TEntity : class
    {
        ///<summary>
        /// constructor
        ///</summary>
        public CacheDescription(ComponentModel.ObjectScope scope)
            : base(scope)
        {
        }

        /// <summary>
        /// Null when the scope-only constructor is used; it is then passed to the Cache constructor
        /// as null.
        /// </summary>
        private readonly IEqualityComparer<TTechnicalKey> _comparer;

        ///<summary>
        /// contructor
        ///</summary>
        public CacheDescription(ComponentModel.ObjectScope scope, IEqualityComparer<TTechnicalKey> comparer)
            : base(scope)
        {
            this._comparer = comparer;
        }

        ///<summary>
        /// Instance creator
        ///</summary>
        ///<returns></returns>
        protected override Cache<TTechnicalKey, TEntity> CreateInstance()
        {
            return new Cache<TTechnicalKey, TEntity>(this._comparer);
        }
    }

    ///<summary>
    /// Description of a type of cache, based on composite cache caracteristics : to access an element, the cache
    ///  need the element providing key, and the business key
    ///</summary>
    ///<typeparam name="TTechnicalKey">Type of the unique identifier used by the cache</typeparam>
    ///<typeparam name="TBusinessKey">type to access the element providing the business key </typeparam>
    ///<typeparam name="TEntity">type of the cache entity</typeparam>
    public class CacheDescription<TTechnicalKey, TBusinessKey, TEntity>
        : ComponentModel.Internal.ObjectDescriptionBase<Cache<TTechnicalKey, TBusinessKey, TEntity>>, Internal.ICacheDescription<TTechnicalKey, TEntity>
        where TEntity : class
    {
        ///<summary>
        /// constructor
        ///</summary>
        public CacheDescription(ComponentModel.ObjectScope scope)
            : base(scope)
        {
        }

        ///<summary>
        /// Instance creator
        ///</summary>
        protected override Cache<TTechnicalKey, TBusinessKey, TEntity> CreateInstance()
        {
            // This composite cache is always created without a comparer.
            return new Cache<TTechnicalKey, TBusinessKey, TEntity>();
        }
    }
    #endregion

}
