using System;
using System.Collections.Generic;

namespace Limilabs.Infrastructure
{
    [Serializable]
    internal class SafeDictionary<K, V> : Dictionary<K, V>
    {
        public SafeDictionary()
        {
        }

        /// <summary>
        /// Deserialization constructor that rebuilds serialized instances through the base
        /// dictionary.
        /// </summary>
        public SafeDictionary(System.Runtime.Serialization.SerializationInfo information, System.Runtime.Serialization.StreamingContext context)
            : base(information, context)
        {
        }

        public SafeDictionary(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Reading a missing key returns default(V), such as null or 0, instead of throwing.
        /// Because this hides the base indexer rather than overriding it, code that holds the
        /// object as Dictionary&lt;K,V&gt; still gets the throwing indexer.
        /// </summary>
        public new V this[K key]
        {
            get
            {
                V result;
                return base.TryGetValue(key, out result) ? result : default(V);
            }
            set { base[key] = value; }
        }
    }
}
