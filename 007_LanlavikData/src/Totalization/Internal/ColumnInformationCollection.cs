using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Les colonnes lues par un <see cref="DataTotalBase"/>, une par nom de propriété.
    /// </summary>
    public class ColumnInformationCollection
    {
        private readonly DataTotalBase _owner;
        private readonly Dictionary<string, DataTotalColumnInformation> _items = new Dictionary<string, DataTotalColumnInformation>(StringComparer.Ordinal);

        public ColumnInformationCollection(DataTotalBase owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            _owner = owner;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        internal DataTotalColumnInformation GetOrCreateInformation(string propertyName)
        {
            DataTotalColumnInformation information;
            if (!_items.TryGetValue(propertyName, out information))
            {
                information = new DataTotalColumnInformation(propertyName);
                _items.Add(propertyName, information);
            }
            return information;
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
