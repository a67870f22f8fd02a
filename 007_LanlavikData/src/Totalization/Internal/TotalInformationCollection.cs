using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Les totaux déclarés d'un <see cref="DataTotalBase"/>, par clé.
    /// </summary>
    public class TotalInformationCollection
    {
        private readonly DataTotalBase _owner;
        private readonly List<TotalInformation> _items = new List<TotalInformation>();

        public TotalInformationCollection(DataTotalBase owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            _owner = owner;
        }

        internal List<TotalInformation> Items
        {
            get { return _items; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        internal TotalInformation this[string key]
        {
            get { return _items.Find(item => string.Equals(item.Key, key, StringComparison.Ordinal)); }
        }

        public bool ContainsKey(string key)
        {
            return this[key] != null;
        }

        internal void Add(TotalInformation information)
        {
            if (information == null)
            {
                throw new ArgumentNullException("information");
            }
            information.OwnerDataTotal = _owner;
            _items.Add(information);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }

    internal static class TotalInformationCollectionExtensions
    {
        /// <summary>Parcours des totaux (foreach).</summary>
        internal static IEnumerator<TotalInformation> GetEnumerator(this TotalInformationCollection collection)
        {
            return collection.Items.GetEnumerator();
        }
    }
}
