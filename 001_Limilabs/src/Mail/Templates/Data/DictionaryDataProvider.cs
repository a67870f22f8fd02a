/*
 * Serves template values from a dictionary: either its own string-to-string dictionary or a
 * caller's IDictionary, whose reference is kept, so later changes to that source are seen by
 * lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Limilabs.Mail.Templates.Data
{
    class DictionaryDataProvider : ITemplateDataProvider
    {
        readonly IDictionary _dict;

        public DictionaryDataProvider()
        {
            _dict = new Dictionary<string, string>();
        }

        public DictionaryDataProvider(IDictionary source)
        {
            _dict = source;
        }

        public DictionaryDataProvider Add(string key, string value)
        {
            // Indexer assignment overwrites an existing key instead of throwing as IDictionary.Add
            // would.
            _dict[key] = value;
            return this;
        }

        public void Remove(string key)
        {
            _dict.Remove(key);
        }

        public void Clear()
        {
            _dict.Clear();
        }

        public bool HasValue(string name)
        {
            return _dict.Contains(name);
        }

        public object GetValue(string name)
        {
            if (!HasValue(name))
                throw new TemplateException(string.Format("'{0}' was not found in dictionary.", name));

            // Any exception from the indexer is rethrown as a TemplateException with the original
            // as the inner exception.
            try
            {
                return _dict[name];
            }
            catch (Exception e)
            {
                throw new TemplateException(string.Format("'{0}' was not found in dictionary.", name), e); 
            }
        }
    }
}
