using System;
using System.Collections.ObjectModel;
using System.Runtime.Caching;
using System.Linq;
using System.Collections.Generic;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Storage class for the domain locations collection.</summary>
    internal class DomainLocationCache
    {
        /// <summary>
        /// Every entry key starts with this prefix, which is how Keys and Clear tell domain
        /// locations apart from other entries in the shared default cache.
        /// </summary>
        private const string CACHE_REGION = "Lanlavik.Progiciel.ServiceModel.CachedDomainLocationRepository/";

        /// <summary>Returns unique keys for an all domains cache entry.</summary>
        /// <remarks>Exposed for testing purpose.</remarks>
        internal static Collection<string> Keys
        {
            get
            {
                var keys = new Collection<string>();
                // The key list is copied first so the cache is not enumerated while it changes.
                var allKeys = MemoryCache.Default.Select(kvp => kvp.Key).ToList();
                foreach (var key in allKeys)
                {
                    if (key.StartsWith(CACHE_REGION, StringComparison.Ordinal))
                    {
                        // Replace strips the prefix wherever it occurs, so a rule key that
                        // contains the prefix text would also lose that inner part.
                        keys.Add(key.Replace(CACHE_REGION, string.Empty));
                    }
                }

                return keys;
            }
        }
        
        internal static void Clear()
        {
            var cache = MemoryCache.Default;
            // The keys are snapshotted before removal because removing entries while enumerating
            // MemoryCache.Default is not allowed.
            var allKeys = cache.Select(kvp => kvp.Key).ToList();
            foreach( var key in allKeys)
            {
                if (key.StartsWith(CACHE_REGION, StringComparison.Ordinal))
                {
                    cache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Adds a domain location in the cache.
        /// </summary>
        internal static void Add(string connectionStringKey, DomainLocation value)
        {
            // A null key is still accepted here and stored under "%NULL%". TryGetValue and Remove
            // reject null, so that entry can only be dropped by Clear or by expiry.
            string entryKey = BuildEntryKey(connectionStringKey);
            AddInCache(entryKey, value);
        }

        /// <summary>
        /// Constructs a cache entry key out of the specified connection string rule.
        /// </summary>
        internal static string BuildEntryKey(string connectionStringKey) =>
            CACHE_REGION + (connectionStringKey ?? "%NULL%");

        /// <summary>
        /// Add object in the cache.
        /// </summary>
        private static void AddInCache(string key, DomainLocation value)
        {
            // Expiry is absolute, so an entry is reloaded about 900 seconds after it was stored,
            // however often it is read. With the default value, an entry added at 10:00:00 expires
            // at 10:15:00.
            var cacheItemPolicy = new CacheItemPolicy
            {
                AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddSeconds(_cacheTimeout))
            };
            MemoryCache.Default.Set(key, value, cacheItemPolicy);
        }

        internal static bool TryGetValue(string connectionStringKey, out DomainLocation value)
        {
            Requires.NotNullOrEmpty(connectionStringKey, nameof(connectionStringKey));

            var cachedKey = BuildEntryKey(connectionStringKey);
            var value_ = MemoryCache.Default.Get(cachedKey);
            // On a miss the out value is a new empty DomainLocation, not null, so callers must
            // check the return value.
            if (value_ == null)
            {
                value = new DomainLocation();
                return false;
            }

            // The cache is read a second time, so an entry that expires between the two reads
            // casts as null even though true is returned.
            value = (DomainLocation)MemoryCache.Default.Get(cachedKey);
            return true;
        }

        /// <summary>
        /// Removes an entry out of the cache.
        /// </summary>
        /// <param name="connectionStringKey">A <see cref="ConnectionStringRuleBase.Key"/> property value of a <see cref="ConnectionStringRuleBase"/> object.</param>
        internal static void Remove(string connectionStringKey)
        {
            Requires.NotNullOrEmpty(connectionStringKey, nameof(connectionStringKey));
            var cachedKey = BuildEntryKey(connectionStringKey);
            MemoryCache.Default.Remove(cachedKey);
        }

        /// <summary>
        /// This value is in seconds and is read each time an entry is added, so changing it only
        /// affects entries stored afterwards.
        /// </summary>
        internal static int _cacheTimeout = 900;
    }
}
