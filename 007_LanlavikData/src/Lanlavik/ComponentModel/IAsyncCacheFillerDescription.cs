using Lanlavik.Data.Internal;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Description du remplisseur asynchrone d'un cache d'entités <typeparamref name="TEntity"/>.
    /// </summary>
    public interface IAsyncCacheFillerDescription<TEntity> : IObjectDescription<AsyncCacheFillerBase<TEntity>> where TEntity : class
    {
    }
}
