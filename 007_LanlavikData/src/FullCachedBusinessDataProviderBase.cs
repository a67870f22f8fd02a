using System;
using System.Collections.Generic;
using System.ComponentModel;
using Lanlavik.ComponentModel;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Base class dedicated to a complete, pre-cached list
    /// </summary>
    /// <typeparam name="TTechnicalKey">The type of the technical key.</typeparam>
    /// <typeparam name="TEntity">The type of the entity.</typeparam>
    public abstract class FullCachedBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity>
		: BusinessDataProviderBase
        where TSelf : FullCachedBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity>, new()
        where TEntity : class
    {
        /// <summary>
        /// Description pour le Global Container
        /// </summary>
        public static BusinessDataProviderDescription<TSelf> Description = new BusinessDataProviderDescription<TSelf>(ObjectScope.Application);

        /// <summary>
        /// Retourne la description du cache associé.
        /// </summary>
        /// <returns></returns>
        protected abstract CacheDescription<TTechnicalKey, TEntity> GetCacheDescription();

        /// <summary>
        /// Méthode exécutée pour charger la liste via la couche métier
        /// Originellement non-"static"... mais comme elle n'appelle rien d'interne au composant
        /// Elle devrait rester overridable mais à coder en "Input=>Output"... comme tout bon code "auto-suffisant"
        /// </summary>
        /// <param name="br">Le résultat du chargement.</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual IEnumerable<TEntity> LoadEntities(out BusinessResult br)
        {
            // Subclasses must override this or the parameterless LoadEntities, or the first load
            // throws.
            throw new NotImplementedException("Non implémenté.");
        }

        /// <summary>
        /// Méthode exécutée pour charger la liste via la couche métier
        /// </summary>
        /// <returns></returns>
        protected virtual BusinessResult<IEnumerable<TEntity>> LoadEntities()
        {
            BusinessResult br;
            var result = new BusinessResult<IEnumerable<TEntity>>
            {
                Value = LoadEntities(out br)
            };
            // The outcome returned through br is folded into the result so callers see why a load
            // failed.
            result.Merge(br);
            return result;
        }

        /// <summary>
        /// Le cache de l'entité
        /// </summary>
        protected Cache<TTechnicalKey, TEntity> EntityCache
        {
			// The cache is resolved through GetCacheDescription on each access, and IsInitialized
			// is read from its state.
			get { return InstanceFor<Cache<TTechnicalKey, TEntity>>(GetCacheDescription()); }
        }

        /// <summary>Initializes this instance.</summary>
        private void Initialize(BusinessResult br)
        {
        	BusinessResult<IEnumerable<TEntity>> result = new BusinessResult<IEnumerable<TEntity>>();
			// Loading happens once. A failed load leaves the cache incomplete, so the next call
			// tries again.
			if (!IsInitialized)
			{
				result = LoadEntities();
				if (result.IsSuccess)
				{
					// Entities are added before the state is marked Complete, so a Complete cache
					// always holds the loaded list.
					EntityCache.Add(result.Value);
					IsInitialized = true;
				}
			}
			// When the cache was already loaded, an empty result is merged and br keeps its own
			// status.
			br.Merge(result);
        }


        /// <summary>A list of entity items.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<TEntity> GetEntities(out BusinessResult br)
        {
			BusinessResult<IEnumerable<TEntity>> result = GetEntities();
        	br = result;
        	return result.Value;
        }
        
        /// <summary>Gets the entities contained in this instance. Load and cache them if needed.</summary>
        /// <returns>A list of entity items.</returns>
        public BusinessResult<IEnumerable<TEntity>> GetEntities()
        {
        	BusinessResult<IEnumerable<TEntity>> result = new BusinessResult<IEnumerable<TEntity>>();
        	Initialize(result);
			if(result.IsSuccess)
			{
				// Value is set only on success and otherwise stays null.
				result.Value = EntityCache.Values;
			}
        	return result;
        }

        /// <summary>Converts a given key into the correspondant entity.</summary>
        /// <param name="key">The key to convert.</param>
        /// <returns>The entity that corresponds to the given key.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TEntity KeyToEntity(TTechnicalKey key, out BusinessResult br)
        {
			BusinessResult<TEntity> result = KeyToEntity(key);
        	br = result;
        	return result.Value;
        }
        
        /// <summary>Converts a given key into the correspondant entity.</summary>
        /// <param name="key">The key to convert.</param>
        /// <returns>The entity that corresponds to the given key.</returns>
		public BusinessResult<TEntity> KeyToEntity(TTechnicalKey key)
        {
        	BusinessResult<TEntity> result = new BusinessResult<TEntity>();
			TEntity item = null;
			Initialize(result);
			// A key absent from the cache leaves Value null.
			if (result.IsSuccess && EntityCache.TryGetByTechnicalKey(key, out item))
			{
				result.Value = item;
			}
        	return result;
        }

        /// <summary>Clears this liste.</summary>
        public void ClearCache()
        {
			// The cache is emptied before the state drops to Partial, so the next GetEntities or
			// KeyToEntity reloads it.
			EntityCache.Clear();
            IsInitialized = false;
        }

        /// <summary>Indicates whether the entities are already loaded.</summary>
        public bool IsInitialized
        {
            get { return (EntityCache.State == CacheState.Complete); }
            private set
            {
                // The cache state is written only when it changes.
                if (value != IsInitialized)
                {
                    if (value)
                    {
						EntityCache.State = CacheState.Complete;
                    }
                    else
                    {
						EntityCache.State = CacheState.Partial;
                    }
                }
            }
        }
    }
}
