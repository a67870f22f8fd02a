using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lanlavik.ComponentModel;
using System.Diagnostics.CodeAnalysis;
#if Framework4
#endif
namespace Lanlavik.Data
{
    /// <summary>
    ///   Définition de DataBrowserView.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class DataBrowserView : IList, ITypedList, Lanlavik.ComponentModel.IBindingList, System.ComponentModel.IBindingList, IRefreshableObject
    {
        private IDataBrowser _owner;
        private int[] _bookmarks;
        private int[] _bookmarksPhys;
        private int[] _bookmarksPtr;
        private bool _bookmarksPtrNeedRefresh;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _listSortDirection;

        private void Initialize()
        {
            if (_bookmarks == null)
            {
                _bookmarks = _owner.GetBookmarks();
                _bookmarksPtrNeedRefresh = true;
            }
        }

        private void ClearInternal()
        {
            _bookmarks = null;
            _bookmarksPhys = null;
            _bookmarksPtr = null;
            _bookmarksPtrNeedRefresh = true;
        }
        /// <summary>
        /// Constructeur de DataBrowserView
        /// </summary>
        /// <param name="owner">Le routeur de DataBrowserView</param>
        public DataBrowserView(IDataBrowser owner)
        {
            _owner = owner;
            ClearInternal();
        }

        /// <summary>
        /// Propriété IsReadOnly.
        /// </summary>
        /// <returns>toujours vrai</returns>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indexeur ayant pour paramètre un entier.
        /// </summary>
        /// <param name="index">Paramètre de l'indexeur. </param>
        /// <value>La valeur de l'élement</value>
        /// <returns>L'élément lui-même.</returns>
        [IndexerName("Item")]
        public object this[int index]
        {
            set
            {
                throw new NotSupportedException();
            }
            get
            {
                Initialize();
                return _bookmarks[index];
            }
        }

        /// <summary>
        /// Méthode RemoveAt.
        /// </summary>
        /// <param name="index">Paramètre de RemoveAt. </param>
        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode Insert.
        /// </summary>
        /// <param name="index">Paramètre de Insert. </param>
        /// <param name="value">Paramètre de Insert. </param>
        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode Remove.
        /// </summary>
        /// <param name="value">Paramètre de Remove. </param>
        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode Contains.
        /// </summary>
        /// <param name="value">Paramètre de Contains. </param>
        /// <returns>Vrai si l'élément existe sinon Faux </returns>
        public bool Contains(object value)
        {
            return IndexOf(value) != -1;
        }

        /// <summary>
        /// Méthode Clear.
        /// </summary>
        public void Clear()
        {
            ClearInternal();
            OnListChanged();
        }

        /// <summary>
        /// Méthode IndexOf.
        /// </summary>
        /// <param name="value">Paramètre de IndexOf. </param>
        /// <returns>l'index de l'élement si il existe sinon -1</returns>
        public int IndexOf(object value)
        {
            Initialize();
            if (value == null)
            {
                return -1;
            }
            try
            {
                int i = (int)value;
                for (int a = 0; a < _bookmarks.Length; a++)
                {
                    if (_bookmarks[a] == i)
                    {
                        return a;
                    }
                }
            }
            catch (InvalidCastException)
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Méthode Add.
        /// </summary>
        /// <param name="value">Paramètre de Add. </param>
        /// <returns>jamais</returns>
        public int Add(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode IsFixedSize.
        /// </summary>
        /// <returns>toujours vrai</returns>
        public bool IsFixedSize
        {
            get
			{
				return true;
			}
        }

        /// <summary>
        /// Méthode IsSynchronized.
        /// </summary>
        /// <returns>toujours faux</returns>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Méthode Count.
        /// </summary>
        /// <returns>Le nombre d'élément dans la collection</returns>
        public int Count
        {
            get 
            {
                Initialize();
                return _bookmarks.Length;
            }
        }

        /// <summary>
        /// Méthode CopyTo.
        /// </summary>
        /// <param name="array">Paramètre de CopyTo. </param>
        /// <param name="index">Paramètre de CopyTo. </param>
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            Initialize();
            Array.Copy(_bookmarks, 0, array, index, _bookmarks.Length);
        }

        /// <summary>
        /// Méthode CopyTo.
        /// </summary>
        /// <param name="array">Paramètre de CopyTo. </param>
        /// <param name="index">Paramètre de CopyTo. </param>
        public void CopyTo(int[] array, int index)
        {
            ((System.Collections.ICollection)this).CopyTo(array, index);
        }
        /// <summary>
        /// Méthode SyncRoot.
        /// </summary>
        /// <returns>le routeur de dataBrowserView</returns>
        public object SyncRoot
        {
            get { return _owner; }
        }

        /// <summary>
        /// Méthode GetEnumerator.
        /// </summary>
        /// <returns>un énumérateur</returns>
        public IEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        private class Enumerator : IEnumerator
        {
            private DataBrowserView _owner;
            private int _CurrentIndex = -1;

            internal Enumerator(DataBrowserView owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Méthode Reset.
            /// </summary>
            public void Reset()
            {
                _CurrentIndex = -1;
            }

            /// <summary>
            /// Méthode Current.
            /// </summary>
            /// <returns>l'index de l'élement courant</returns>
            public object Current
            {
                get
                {
                    _owner.Initialize();
                    return _owner._bookmarks[_CurrentIndex];
                }
            }

            /// <summary>
            /// Méthode MoveNext.
            /// </summary>
            /// <returns>Vrai si il reste des éléments sinon Faux</returns>
            public bool MoveNext()
            {
                _CurrentIndex++;
                return _CurrentIndex < _owner.Count;
            }
        }

        /// <summary>
        /// Méthode GetItemProperties.
        /// </summary>
        /// <param name="listAccessors">Paramètre de GetItemProperties. </param>
        /// <returns>une collection de propriéte d'élément</returns>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return ((ITypedList)_owner).GetItemProperties(listAccessors);
        }

        /// <summary>
        /// Méthode GetListName.
        /// </summary>
        /// <param name="listAccessors">Paramètre de GetListName. </param>
        /// <returns>Le nom de la liste</returns>
        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return ((ITypedList)_owner).GetListName(listAccessors);
        }
        /// <summary>
        /// Méthode AddIndex.
        /// </summary>
        /// <param name="property">Paramètre de AddIndex. </param>
        public void AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode AllowNew.
        /// </summary>
        /// <returns>toujours faux</returns>
        public bool AllowNew
        {
            get
            {
                return false;
            }
        }

        internal class Comparer : IComparer
        {
            PropertyDescriptor _sortProperty;
            readonly ListSortDirection _listSortDirection;
            readonly bool _forSearch;

            internal Comparer(PropertyDescriptor sortProperty, ListSortDirection listSortDirection, bool forSearch)
            {
                _sortProperty = sortProperty;
                _listSortDirection = listSortDirection;
                _forSearch = forSearch;
            }

            public int Compare(object x, object y)
            {
                int neg = _listSortDirection == ListSortDirection.Ascending ? 1 : -1;
                if (_sortProperty == null)
                {
                    return (neg * ((IComparable)x).CompareTo(y));
                }
                else
                {
                    if (_forSearch)
                    {
                        return (neg * ((IComparable)_sortProperty.GetValue(x)).CompareTo(y));
                    }
                    return (neg * ((IComparable)_sortProperty.GetValue(x)).CompareTo(_sortProperty.GetValue(y)));
                }
            }
        }

        private IComparer GetComparer(bool forSearch)
        {
            return new Comparer(_sortProperty, _listSortDirection, forSearch);
        }

        private void SortInternal()
        {
            Array.Sort(_bookmarks, 0, _bookmarks.Length, GetComparer(false));
            _bookmarksPtrNeedRefresh = true;
            OnListChanged();
        }

        private void ReverseInternal()
        {
            Array.Reverse(_bookmarks, 0, _bookmarks.Length);
            _bookmarksPtrNeedRefresh = true;
            OnListChanged();
        }

        private int IndexOfBkm(int bkm)
        {
            if (_bookmarksPtrNeedRefresh)
            {
                _bookmarksPhys = new int[_bookmarks.Length]; //on copie les valeurs
                Array.Copy(_bookmarks, 0, _bookmarksPhys, 0, _bookmarks.Length);
                Array.Sort<int>(_bookmarksPhys);   //on les trie
                _bookmarksPtr = new int[_bookmarks.Length];
                for (int i = 0; i < _bookmarks.Length; i++)
                {
                    _bookmarksPtr[Array.BinarySearch<int>(_bookmarksPhys, _bookmarks[i])] = i;
                   //on bâtit la série des pointeurs: l'indice de chaque Bkm trié dans la collection des Bkm non triés.
                    
                }
                
                _bookmarksPtrNeedRefresh = false;

             }
            //on retourne l'indice correspondant au Bkm recherché.
             return _bookmarksPtr[Array.BinarySearch<int>(_bookmarksPhys, bkm)]; 
        }


        /// <summary>
        /// Méthode ApplySort
        /// </summary>
        /// <param name="property">Paramètre de ApplySort. </param>
        /// <param name="direction">Paramètre de ApplySort. </param>
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            Initialize();
            if (_sortProperty == null || 
                !string.Equals(_sortProperty.Name, property.Name, StringComparison.Ordinal) || 
                _listSortDirection != direction) 
            {
                if (_sortProperty != null && string.Equals(_sortProperty.Name, property.Name, StringComparison.Ordinal))
                {
                    _listSortDirection = direction;
                    ReverseInternal();
                    return;
                }

                _sortProperty = property;
                _listSortDirection = direction;
                if (_owner.KeyNameCanChange)
                {
                    _owner.KeyName = _sortProperty.Name;
                }

                if (string.Equals(_owner.KeyName, _sortProperty.Name, StringComparison.Ordinal))
                {
                    Clear();
                }
                else
                {
                    SortInternal();
                }
            }
        }

        /// <summary>
        /// Méthode SortProperty.
        /// </summary>
        /// <returns>la parite de l'élément sur lequelon a trié </returns>        
        public PropertyDescriptor SortProperty
        {
            get { return _sortProperty; }
        }


        /// <summary>
        /// Méthode FindIncremental.
        /// </summary>
        /// <param name="propertyDescriptor">Paramètre de FindIncremental. </param>
        /// <param name="key">Paramètre de FindIncremental. </param>
        /// <returns>l'endroit ou l'on a trouvé la clé</returns> 
        public int FindIncremental(PropertyDescriptor propertyDescriptor, object key)
        {
            return InternalFind(propertyDescriptor, key, true);
        }

        /// <summary>
        /// Méthode Find.
        /// </summary>
        /// <param name="property">Paramètre de find. </param>
        /// <param name="key">Paramètre de find. </param>
        /// <returns>l'endroit où l'on a trouvé la cléfi</returns>
        public int Find(PropertyDescriptor property, object key)
        {
            return InternalFind(property, key, false);
        }

        private int InternalFind(PropertyDescriptor property, object key, bool incremental)
        {
            Initialize();
            object keyConvert;
            if (_sortProperty != null && string.Equals(property.Name, _sortProperty.Name, StringComparison.Ordinal))
            {
                keyConvert = Convert.ChangeType(key, property.PropertyType, null);
                int index = Array.BinarySearch(_bookmarks, 0, _bookmarks.Length, keyConvert, GetComparer(true));
                if (index >= 0)
                {
                    return index;
                }
                if (incremental)
                {
                    int ind = ~index;
                    if (ind < _bookmarks.Length)
                    {
                        if (property.GetValue(_bookmarks[ind]).ToString().ToUpper(System.Globalization.CultureInfo.CurrentCulture).StartsWith(key.ToString().ToUpper(System.Globalization.CultureInfo.CurrentCulture).Trim(' '), StringComparison.CurrentCulture))
                        {
                            return ~index;
						}
						else
						{
							 return -1;
						}
                    }
                    
                }
                return -1;
            }
            
            int newBookmarks = -1;
            if (string.Equals(_owner.KeyName, property.Name, StringComparison.Ordinal))
            {
                if (incremental)
                {
                    if (_owner.FindKeyPartial(key.ToString()))
                    {
                        newBookmarks = _owner.CurrentBookmark;
                    }
                   
                }
                else if (_owner.FindKey(key.ToString()))
                {
                    newBookmarks = _owner.CurrentBookmark;
                }
            }
            else
            {
                foreach (int b in _bookmarks)
                {
                    object keyCheck = property.GetValue(b);
                    if (incremental && keyCheck.ToString().ToUpper(System.Globalization.CultureInfo.CurrentCulture).StartsWith(key.ToString().ToUpper(System.Globalization.CultureInfo.CurrentCulture).Trim(' '), StringComparison.CurrentCulture) ||
                        !incremental && keyCheck.Equals(key))
                    {
                        newBookmarks = b;
                        break;
                    }
                }
            }

            if (newBookmarks != -1)
            {
                return IndexOfBkm(newBookmarks);
            }
            return -1;
        }

        /// <summary>
        /// Méthode SupportsSorting.
        /// </summary>
        /// <returns>toujours vrai</returns>
        public bool SupportsSorting
        {
            get { return true; }
        }

        /// <summary>
        /// Méthode IsSorted.
        /// </summary>
        /// <returns>vrai si la sérié a été trié sinon faux</returns>
        public bool IsSorted
        {
            get { 
                return _sortProperty != null; 
            }
        }

        /// <summary>
        /// Méthode AllowRemove.
        /// </summary>
        /// <returns>toujours Faux</returns>
        public bool AllowRemove
        {
            get { return false; }
        }


        /// <summary>
        /// Méthode SupportsSearching.
        /// </summary>
        /// <returns>toujours vrai</returns>
        public bool SupportsSearching
        {
            get { return true; }
        }

        /// <summary>
        /// Méthode SupportsIncrementalSearching.
        /// </summary>
        /// <returns>toujours vrai</returns>
        public bool SupportsIncrementalSearching
        {
            get { return true; }
        }

        /// <summary>
        /// Méthode SortDirection.
        /// </summary>
        /// <returns>l'ordre de trie</returns>
        public ListSortDirection SortDirection
        {
            get { return _listSortDirection; }
        }

        /// <summary>
        /// Event ListChanged.
        /// </summary>
        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Méthode SupportsChangeNotification.
        /// </summary>
        /// <returns>toujours vrai</returns>
        public bool SupportsChangeNotification
        {
            get { return true; }
        }

        private void OnListChanged()
        {
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
            }
        }

        /// <summary>
        /// Méthode RemoveSort.
        /// </summary>
        public void RemoveSort()
        {
            _sortProperty = null;
            Initialize();
            SortInternal();
        }

        /// <summary>
        /// Méthode AddNew.
        /// </summary>
        /// <returns>jamais</returns>
        public object AddNew()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode AllowEdit.
        /// </summary>
        /// <returns>Toujours faux</returns>
        public bool AllowEdit
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Méthode RemoveIndex.
        /// </summary>
        /// <param name="property">Paramètre de RemoveIndex. </param>
        public void RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Méthode Refresh.
        /// </summary>
        /// <remarks>Met a jour l'affichage de l'élément</remarks>
        public void Refresh()
        {
            _owner.Refresh();
        }

    }
}
