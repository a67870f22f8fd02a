namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Description d'un cache d'entités <typeparamref name="TEntity"/> par clé technique <typeparamref name="TTechnicalKey"/>.
    /// </summary>
    public interface ICacheDescription<TTechnicalKey, TEntity> : Lanlavik.ComponentModel.ICacheDescription where TEntity : class
    {
    }
}
