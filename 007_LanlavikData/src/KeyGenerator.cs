/*
 * Keeps named delegates that each extract a value from an entity and builds the entity's key from
 * them. With one extractor, the key is that extractor's result; with several, it is an EntityKey
 * created from the entity.
 */
using System;
using System.Collections.Generic;
using Lanlavik.Properties;
using System.Linq;
using Lanlavik.ComponentModel;
using Lanlavik.Data;
using Lanlavik.Data.MetaData;

namespace Lanlavik.Data
{
    internal class KeyGenerator
    {
        Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();
        internal KeyGenerator() { }

        internal void AddExtractor(string name, Delegate handler)
        {
            // Dictionary.Add throws if the name is already registered.
            _handlers.Add(name, handler);
        }

        internal object GetKey(object entity)
        {
            // With no extractor registered, the else branch calls First on an empty collection,
            // which throws InvalidOperationException.
            if (_handlers.Count() > 1)
            {
                return EntityKey.Create(entity);
            }
            else
            {
                return _handlers.Values.First().DynamicInvoke(entity);
            }
        }

        internal object GetValue(object entity, string nameExtractor)
        {
            return GetExtractor(nameExtractor).DynamicInvoke(entity);
        }

        internal IEnumerable<Delegate> GetExtractors()
        {
            return _handlers.Values;
        }

        internal Delegate GetExtractor(string name)
        {
            // An unknown name throws KeyNotFoundException.
            return _handlers[name];
        }

        internal IEnumerable<string> GetExtractorNames()
        {
            return _handlers.Keys;
        }

        internal string GetExtractorName(Delegate extractor)
        {
            // Linear search returning the name of the first delegate equal to the given one, or
            // null if none matches.
            foreach (var pair in _handlers)
            {
                if (pair.Value == extractor)
                {
                    return pair.Key;
                }
            }

            return null;
        }
    }
}
