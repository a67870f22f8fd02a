/*
 * Holds a value that counts as expired once one hour of local clock time has passed since
 * construction.
 */
using System;

namespace Limilabs.Mail.DKIM {
    internal class CacheEntry<T> {
        public DateTime ExpirationDate { get; private set; }
        public T Value { get; private set; }

        public CacheEntry( T value ) {
            ExpirationDate = DateTime.Now.AddHours( 1 );
            Value = value;
        }

        public bool HasExpired() {
            return ExpirationDate < DateTime.Now;
        }
    }
}
