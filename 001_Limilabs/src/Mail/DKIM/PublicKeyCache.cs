/*
 * Caches public key strings per host in one static dictionary that every instance shares, guarded
 * by a single lock. Each lookup first purges entries past their hour, so an expired key is not
 * returned.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.DKIM {
    internal class PublicKeyCache {
        private static readonly object _cacheLock = new object();
        private static readonly Dictionary<string, CacheEntry<string>> _cache = new Dictionary<string, CacheEntry<string>>();

        public string GetDomainKeyFromCache( string host ) {
            lock ( _cacheLock ) {
                // Purging runs inside the lookup's lock because RemoveExpiredFromCache takes no
                // lock itself, so it must only be called while that lock is held.
                RemoveExpiredFromCache();

                if ( _cache.ContainsKey( host ) ) {
                    var entry = _cache[host];
                    return entry.Value;
                }
            }
            return null;
        }

        private void RemoveExpiredFromCache() {
            var toRemove = new List<string>();

            foreach ( var entry in _cache ) {
                if ( entry.Value.HasExpired() ) {
                    toRemove.Add( entry.Key );
                }
            }

            toRemove.ForEach( x => {
                _cache.Remove( x );
            } );
        }

        public void AddToCache( string host, string publicKey ) {
            Argument.IsNotNull( host, "host" );
            Argument.IsNotNull( publicKey, "publicKey" );

            lock ( _cacheLock ) {
                // An existing entry for the host, even an expired one, is kept rather than
                // replaced, and it is dropped only at the next lookup.
                if ( !_cache.ContainsKey( host ) ) {
                    _cache.Add( host, new CacheEntry<string>( publicKey ) );
                }
            }
        }
    }
}
