/*
 * Closes the description base over the three-key AsyncFullCache type and passes scope and callback
 * unchanged to the base constructor.
 */
using Lanlavik.Data.Internal;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    public class AsyncFullCacheDescription<TTechnicalKey, TBusinessKey, TEntity> : AsyncFullCacheDescriptionBase<TEntity, AsyncFullCache<TTechnicalKey, TBusinessKey, TEntity>>
        where TEntity : class
    {
        public AsyncFullCacheDescription(ObjectScope scope, AsyncFullCacheBase<TEntity>.AsyncFullCacheCallBackHandler callBack)
            : base(scope, callBack)
        { }
    }
}
