/*
 * Wraps a Collection<T> of NamedValue items behind a narrower surface. Enumeration, indexed reads,
 * Count, Add, Contains and IndexOf are public, while insertion, removal, clearing, copying and
 * indexed writes are internal to the assembly. Items keep insertion order and duplicates are
 * allowed, since every call forwards to the inner collection with no check on Code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Collection de NamedValue indexés sur le code
    /// </summary>
    public class NamedValueCollection<T> : IEnumerable<T> where T : NamedValue
    {
        /// <summary>
        /// The single backing store that every member forwards to, so an out-of-range index throws
        /// ArgumentOutOfRangeException from Collection&lt;T&gt;.
        /// </summary>
        private Collection<T> _namedValues = new Collection<T>();

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
 	        return _namedValues.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _namedValues.GetEnumerator();
        }

        #endregion

        public int IndexOf(T item)
        {
            return _namedValues.IndexOf(item);
        }

        internal void Insert(int index, T item)
        {
            _namedValues.Insert(index, item);
        }

        internal void RemoveAt(int index)
        {
            _namedValues.RemoveAt(index);
        }

        /// <summary>
        /// The zero-based index follows insertion order; the internal setter replaces an item in
        /// place.
        /// </summary>
        public T this[int index]
        {
            get { return _namedValues[index]; }

            internal set { _namedValues[index] = value; }
        }

        #region ICollection<NamedValue> Members

        public void Add(T item)
        {
            _namedValues.Add(item);
        }

        internal void Clear()
        {
            _namedValues.Clear();
        }

        public bool Contains(T item)
        {
            return _namedValues.Contains(item);
        }

        internal void CopyTo(T[] array, int arrayIndex)
        {
            _namedValues.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _namedValues.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        internal bool Remove(T item)
        {
            return _namedValues.Remove(item);
        }

        #endregion
    }
}
