using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.ComponentModel;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Helper permettant la déclaration de la configuration des listes de référence.
    /// </summary>
    public static class CacheHelper
    {
        #region Instances

        /// <summary>
        /// Repository contenant les references aux instances de caches.
        /// </summary>
        private static List<WeakReference> CacheRepository
        {
            // The list is created on first use and holds weak references only.
            get { return _cacheRepository ?? (_cacheRepository = new List<WeakReference>()); }
            set { _cacheRepository = value; }
        }
        private static List<WeakReference> _cacheRepository;

        /// <summary>
        /// Register un cache auprès du helper
        /// </summary>
        /// <param name="cache"></param>
        internal static void RegisterCache(ICache cache)
        {
            lock (_lock)
            {
                // A weak reference so registration does not keep a cache alive. Entries for
                // collected caches are pruned by ClearAllCache.
                CacheRepository.Add(new WeakReference(cache));
            }
        }

        #endregion Instances

        #region Not removable Cache Descriptions

        /// <summary>
        /// Repository contenant les references aux cache standard non supprimables.
        /// </summary>
        private static List<IObjectDescription> NotRemovableCacheDescriptions
        {
            get { return _notRemovableCacheDescriptions ?? (_notRemovableCacheDescriptions = new List<IObjectDescription>()); }
        }
        private static List<IObjectDescription> _notRemovableCacheDescriptions;

        /// <summary>
        /// Register un cache comme non supprimable.
        /// </summary>
        /// <param name="cacheDescription"></param>
        internal static void RegisterCacheAsNotRemovable(IObjectDescription cacheDescription)
        {
            Requires.NotNull(cacheDescription, "cacheDescription");
            // Duplicates are allowed. CanClearCache only tests membership.
            NotRemovableCacheDescriptions.Add(cacheDescription);
        }

        #endregion Not removable Cache Descriptions

        #region Méthodes

        /// <summary>
        /// Vide tous les caches qui peuvent l'être.
        /// </summary>
        public static void ClearAllCache()
        {
            // Temporary caches are cleared outside the lock. Enumerating a ConcurrentDictionary
            // tolerates concurrent registration and removal.
            foreach (ICache tempCache in _temporaryCacheRepository.Keys)
            {
                if (CanClearCache(tempCache))
                {
                    tempCache.Clear();
                }
            }

            lock (_lock)
            {
                List<WeakReference> deletedList = new List<WeakReference>();
                ICache currentCache = null;
                foreach (WeakReference cacheReference in CacheRepository)
                {
                    if (cacheReference != null)
                    {
                        currentCache = cacheReference.Target as ICache;
                        if (currentCache != null)
                        {
                            if (CanClearCache(currentCache))
                            {
                                currentCache.Clear();
                            }
                        }
                        else
                        {
                            // Dead references are collected here and removed after the loop,
                            // because a List cannot be modified during its own foreach.
                            deletedList.Add(cacheReference);
                        }
                    }
                }

                //Et on va nettoyer la collection de toutes les references obselètes... 
                CleanRepository(deletedList);
            }
        }

        /// <summary>
        /// Vide tous les caches correspondants à la description fournie.
        /// </summary>
        /// <param name="cacheDescription">The cache description.</param>
        public static void ClearAllCache(ICacheDescription cacheDescription)
        {
            lock (_lock)
            {
            List<WeakReference> deletedList = new List<WeakReference>();
            ICache currentCache = null;
            foreach (WeakReference cacheReference in CacheRepository)
            {
                if (cacheReference != null)
                {
                    currentCache = cacheReference.Target as ICache;
                    if (currentCache != null)
                    {
                        // Both operands are interface-typed, so == compares references, and only
                        // caches holding this same description instance are cleared.
                        if (CanClearCache(currentCache) && (currentCache.AssociatedDescription == cacheDescription))
                        {
                            currentCache.Clear();
                        }
                    }
                    else
                    {
                        deletedList.Add(cacheReference);
                    }
                }
            }

            //Et on va nettoyer la collection de toutes les references obselètes... 
            CleanRepository(deletedList);
            }
        }

        /// <summary>
        /// Est-ce qu'on a le droit de supprimer un cache donné
        /// </summary>
        /// <param name="cache"></param>
        /// <returns></returns>
        private static bool CanClearCache(ICache cache)
        {
            // Membership uses the description's Equals. A description registered as not removable
            // protects every cache that reports it.
            return (NotRemovableCacheDescriptions.Contains(cache.AssociatedDescription) == false);
        }

        /// <summary>
        /// Enlève d'un coup toutes les instances de cache obselètes.
        /// </summary>
        /// <param name="deletedList">Liste des caches à supprimer.</param>
        private static void CleanRepository(List<WeakReference> deletedList)
        {
            // Monitor locks are re-entrant, so taking _lock again when called from ClearAllCache
            // does not block.
            lock (_lock)    //Bon, on a toujours le lock... mais attention sécu oblige on ne peut pas modifier une liste
                //Alors qu'elle est en cours d'itération... donc on doit la modifier ici.
            {
                foreach (WeakReference reference in deletedList)
                {
                    CacheRepository.Remove(reference);
                }
            }
        }

        #endregion Méthodes

        #region Variables

        private static readonly object _lock = new object();

        #endregion Variables

        #region Repositories Temporaires

        private static ConcurrentDictionary<ICache, object> TemporaryCacheRepository
        {
            get { return _temporaryCacheRepository; }
        }
        private static ConcurrentDictionary<ICache, object> _temporaryCacheRepository = new ConcurrentDictionary<ICache, object>();

        internal static void RegisterTemporaryCache(ICache cache)
        {
            // Registering the same cache twice leaves one entry. The stored value is unused; only
            // the keys matter.
            TemporaryCacheRepository.TryAdd(cache, null);
        }

        internal static void UnregisterTemporaryCache(ICache cache)
        {
            if (cache != null)
            {
                object value;
                TemporaryCacheRepository.TryRemove(cache, out value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the is temporary cache repository is empty.
        /// </summary>
        internal static bool IsTemporaryCacheEmpty
        {
            // IsEmpty stops at the first key, so this does not enumerate the whole dictionary.
            get { return EnumerableHelper.IsEmpty(_temporaryCacheRepository); }
        }

        /// <summary>
        /// Gets the count of the cache entries in the temporary repository.
        /// </summary>
        internal static int CacheEntriesCount
        {
            get { return _temporaryCacheRepository.Count; }
        }

        #endregion Repositories Temporaires
    }
}
