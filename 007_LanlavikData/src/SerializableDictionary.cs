using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Dictionnaire sérialisable (binaire et contrat de données).
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>Initialise un dictionnaire vide.</summary>
        public SerializableDictionary() { }

        /// <summary>Constructeur de désérialisation.</summary>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
