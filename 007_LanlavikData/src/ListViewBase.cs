/*
 * Keeps a list of entities in an inner IList and shows them to callers as TEntityView adapters
 * that an EditableAdapterFactory supplies and maps back to their entities. The add and insert
 * overloads all end in AddInternal, and every removal path ends in RemoveInInnerList. Around each
 * change these two methods take a backup and start editing, call the overridable Before/After
 * hooks, and set shared flags and counters (_isNotify, _isAddingNew, _addingState, _addingNewView,
 * _isRemovingItem) that subclasses read through properties while the change is running. Each
 * completed change increments _version, and the nested Enumerator throws if _version moves during
 * iteration. InitializeAdapterFactory has to run before Initialize, because Initialize calls the
 * factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ComponentModel;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Backup;
using Lanlavik.Data.MetaData;

namespace Lanlavik.Data
{
    /// <summary>
    /// The generic list works on entities in _innerList and gives back TEntityView adapters; the
    /// typed and untyped IList members both end up in the same few private methods.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public abstract class ListViewBase<TEntityView> : ListViewBase, IListViewBaseInternal, IListViewBase,
        IList,
        IEditableAdapterBaseInternal,
        IEditableAdapterBase,
        IBusinessResultEntitySource,
        IEnumerable<TEntityView>,
        IList<TEntityView>
    {
        /// <summary>
        /// Name an adapter is registered under in BeforeAddInternal when the list has no
        /// OwnerPropertyName.
        /// </summary>
        protected internal static readonly string ItemProperty = "Item[]";
        /// <summary>
        /// Set by InitializeAdapterFactory; nearly every member goes through it, Initialize
        /// included, so it has to be assigned first.
        /// </summary>
        private EditableAdapterFactory _adapterFactory;
        /// <summary>
        /// Entity list behind the views; null until Initialize runs, and InitializeEntity refuses
        /// to replace it with a different list.
        /// </summary>
        private IList _innerList;
        /// <summary>
        /// Property raises queued by DeferRaisePropertyDuringAdding; AddInternal raises and clears
        /// them in its finally block.
        /// </summary>
        private List<DeferContainer> _raisePropertiesDuringAddingWhichNeedToDeferred = new List<DeferContainer>();
        /// <summary>
        /// -1 outside Insert; during Insert it holds the caller's index as given, before
        /// BeforeInsert maps it.
        /// </summary>
        private int _insertingVisualIndex = -1;
        /// <summary>
        /// True while Clear, AddInternal or RemoveInInnerList is running; IsNotify exposes it.
        /// </summary>
        private bool _isNotify;
        /// <summary>
        /// A counter rather than a bool, because AddEntity and InsertEntity raise it and
        /// AddInternal raises it again inside them; IsAddingNew only checks it is above zero.
        /// </summary>
        private int _isAddingNew;
        /// <summary>
        /// The view passed to AddInternal, held only while that call runs and reset to null in its
        /// finally.
        /// </summary>
        private object _addingNewView;
        /// <summary>
        /// Null outside an add; otherwise the ListViewAddState of the add in progress.
        /// </summary>
        private ListViewAddState? _addingState;
        /// <summary>
        /// Set at the start of an accepted removal pass in RemoveInInnerList and reset to false in
        /// its finally.
        /// </summary>
        private bool _isRemovingNewItem; // true if the item removing is new
        /// <summary>
        /// Also guards against re-entry: a nested RemoveInInnerList call made while this is true
        /// removes nothing.
        /// </summary>
        private bool _isRemovingItem; // true if a item is in the process of removing,
        /// <summary>
        /// Incremented by each completed add, remove, clear and typed indexer assignment;
        /// enumerators compare against it.
        /// </summary>
        private int _version;

        public ListViewBase()
        {
        }

        /// <summary>
        /// Forwards the internal notification to the overridable OnCreated hook.
        /// </summary>
        void IListViewBaseInternal.OnCreated()
        {
            OnCreated();
        }

        bool IListViewBaseInternal.IsAddingNew
        {
            get { return this.IsAddingNew; }
        }
        /// <summary>
        /// Empty hook that subclasses override to run code when the list is created.
        /// </summary>
        protected virtual void OnCreated()
        {
        }


        /// <summary>
        /// Holds the arguments of one Owner.RaiseDependOnProperties call that has to wait until the
        /// current add is finished.
        /// </summary>
        private class DeferContainer
        {
            internal object _sender;
            internal object _child;
            internal string _propertyName;
            /// <summary>
            /// Position in _propertyName where DependOnCurrentItem is inserted when the raise
            /// finally runs.
            /// </summary>
            internal int _index;

            public DeferContainer(object sender, object child, string propertyName, int index)
            {
                _child = child;
                _propertyName = propertyName;
                _index = index;
                _sender = sender;
            }
        }

        /// <summary>
        /// Factory that maps between entities and their adapters for this list.
        /// </summary>
        protected EditableAdapterFactory AdapterFactory
        {
            // ReSharper disable ConvertToAutoProperty
            get
            {
                return this._adapterFactory;
            }
            // ReSharper restore ConvertToAutoProperty
        }

        EditableAdapterFactory IEditableAdapterBaseInternal.AdapterFactory
        {
            // ReSharper disable ConvertToAutoProperty
            get
            {
                return AdapterFactory;
            }
            // ReSharper restore ConvertToAutoProperty
        }

        /// <summary>
        /// The memento wraps the current inner list together with this list and the child memento.
        /// </summary>
        internal override ProgressiveMemento CreateProgressiveMementoInternal(ProgressiveMemento childMemento)
        {
            return new ListProgressiveMemento(Entity, this, childMemento);
        }

        /// <summary>
        /// Removes every entity as one edit, with a single backup for the whole clear and an edit
        /// state marked with changes.
        /// </summary>
        public virtual void Clear()
        {
            _isNotify = true;
            try
            {
                // Preview edit is switched off along the owner chain only for the duration of
                // BeginEdit, and the finally turns it back on even if BeginEdit throws.
                DisableAllOwnerPreviewEdit();
                try
                {
                    BeginEdit();
                }
                finally
                {
                    EnableAllOwnerPreviewEdit();
                }
                CreateBackup();
                // Goes from the last index to the first so that removing an item does not move the
                // indexes still to be visited; with 3 items it visits 2, 1, 0.
                for (int i = _innerList.Count - 1; i >= 0; i--)
                {
                    var realRemovedItem = this.GetEntityFromIndex(i);
                    this.RemoveInInnerList(realRemovedItem);
                }
                // RemoveInInnerList can leave an item in place, either because BeforeRemove
                // refused it or because the item was still being added and only had its edit
                // canceled; this call removes whatever is left.
                _innerList.Clear();
                // SetToModifying calls Owner.SetEditState directly, so Clear needs a non-null
                // Owner.
                SetToModifying();
                AfterClear();
                // Any open enumerator fails on its next MoveNext.
                _version++;
            }
            finally
            {
                _isNotify = false;
            }
        }

        protected virtual void AfterClear()
        {
        }

        /// <summary>
        /// Returns the live inner list itself for saving, not a copy.
        /// </summary>
        internal override object GetObjectToSave()
        {
            return _innerList;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void BeginClearCancelEdit()
        {
            // Property-changed notifications stay off during a cancel that did not come from
            // EndEdit; EndClearCancelEdit turns them back on under the same condition, so the two
            // calls always match.
            if (!IsCancelingFromEndEdit)
            {
                DisableRaisePropertyChanged();
            }

            base.BeginClearCancelEdit();
        }

        protected override void ClearCancelEditInternal()
        {
            base.ClearCancelEditInternal();

            // The hook runs after the base cancel has restored the list contents.
            this.AfterRemplacementInnerList();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void EndClearCancelEdit()
        {
            base.EndClearCancelEdit();

            if (!IsCancelingFromEndEdit)
            {
                EnableRaisePropertyChanged();
            }
        }

        /// <summary>
        /// Empty hook for subclasses that need to react once a cancel has replaced the inner list
        /// contents.
        /// </summary>
        protected virtual void AfterRemplacementInnerList()
        {

        }

        /// <summary>
        /// Determines whether the collection contains the specified instance of the specified view.
        /// </summary>
        /// <param name="value">The instance to test for containment.</param>
        /// <returns>
        /// <c>True</c> if the collection has the same instance of the view; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Contains(TEntityView value)
        {
            // A null view is answered false without asking the factory; otherwise the check
            // compares the entity the factory maps the view to, not the view instance.
            if (value == null)
            {
                return false;
            }
            return _innerList.Contains(AdapterFactory.GetEntity(value));
        }

        public int IndexOf(object value)
        {
            // Maps the view to its entity and goes through the overridable GetIndexFromEntity, so
            // subclass index mappings apply here as well.
            return GetIndexFromEntity(AdapterFactory.GetEntity(value));
        }

        protected bool IsNotify
        {
            get
            {
                return _isNotify;
            }
        }

        /// <summary>
        /// Untyped entity add, which defaults to the Added state.
        /// </summary>
        public int AddEntity(object entity)
        {
            return AddEntity(entity, ListViewAddState.Added);
        }

        public int AddEntity(object entity, ListViewAddState addState)
        {
            // The counter and state are set before GetAdapter so that code run while the adapter
            // is created already sees IsAddingNew and AddingState; for example, AddEntity(e) goes
            // to Add(view, Added), then to AddInternal(view, -1, Added), and returns the position
            // _innerList.Add gives.
            _isAddingNew++;
            _addingState = addState;
            try
            {
                var entityView = AdapterFactory.GetAdapter(entity, this);
                if (entityView is TEntityView)
                {
                    return Add((TEntityView)entityView, addState);
                }
            }
            finally
            {
                _addingState = null;
                _isAddingNew--;
            }
            // Reached when the factory's adapter is not a TEntityView; nothing is added.
            return -1;
        }

        object IListViewBase.Add()
        {
            return this.Add();
        }

        public TEntityView Add()
        {
            // Builds the view through its public parameterless constructor by reflection.
            var entityView =
                (TEntityView)typeof(TEntityView).GetConstructor(new Type[0]).Invoke(new Object[0]);
            if (entityView != null)
            {
                // The object overload is used on purpose, so a view created here is added in the
                // Adding state; the result is default when the add is refused (-1).
                return Add((object)entityView) != -1 ? entityView : default(TEntityView);
            }
            throw new NullReferenceException(string.Format(CultureInfo.CurrentCulture, "The entityView {0} could not be instantiated",
                                                           typeof(TEntityView).Name));
        }

        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
        public virtual int Add(object entityView)
        {
            // Untyped add defaults to Adding, while the typed Add(TEntityView) defaults to Added.
            return Add(entityView, ListViewAddState.Adding);
        }

        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
        public virtual int Add(object entityView, ListViewAddState addState)
        {
            // Index -1 tells AddInternal to append.
            return AddInternal(entityView, -1, addState);
        }

        public int Add(TEntityView entityView)
        {
            // Typed add defaults to Added, which AfterAddInternal turns into
            // TransformToAddingObject(false).
            return Add(entityView, ListViewAddState.Added);
        }

        public int Add(TEntityView entityView, ListViewAddState addState)
        {
            return AddInternal(entityView, -1, addState);
        }

        public TEntityView Insert(int index)
        {
            // A view created by this method is inserted in the Adding state.
            return Insert(index, ListViewAddState.Adding);
        }

        public TEntityView InsertEntity(int index, object entity)
        {
            // An entity insert defaults to the Added state.
            return InsertEntity(index, entity, ListViewAddState.Added);
        }

        internal TEntityView Insert(int index, ListViewAddState addState)
        {
            var entityView =
                (TEntityView)typeof(TEntityView).GetConstructor(new Type[0]).Invoke(new Object[0]);

            if (entityView != null)
            {
                // This call resolves to the object overload of Insert; the Contains check
                // afterwards returns default if AddInternal refused the view.
                Insert(index, entityView, addState);
                return Contains(entityView) ? entityView : default(TEntityView);
            }
            throw new NullReferenceException(string.Format(CultureInfo.CurrentCulture, "The entityView {0} could not be instantiated",
                                                           typeof(TEntityView).Name));
        }

        public TEntityView InsertEntity(int index, object entity, ListViewAddState addState)
        {
            // Same bracketing as AddEntity, but an adapter of the wrong type throws
            // NotSupportedException here instead of returning an empty result.
            _isAddingNew++;
            _addingState = addState;
            try
            {
                var entityView = AdapterFactory.GetAdapter(entity, this);
                if (entityView is TEntityView)
                {
                    var view = (TEntityView)entityView;
                    Insert(index, view, addState);
                    return Contains(view) ? view : default(TEntityView);

                }
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "The entityView {0} could not be instantiated", typeof(TEntityView).Name));
            }
            finally
            {
                _addingState = null;
                _isAddingNew--;
            }
        }


        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "1#")]
        public void Insert(int index, object entityView)
        {
            // Untyped insert defaults to Added, unlike Add(object), which defaults to Adding.
            Insert(index, entityView, ListViewAddState.Added);
        }

        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "1#")]
        public void Insert(int index, object entityView, ListViewAddState addState)
        {
            // Only negative indexes are rejected here; an index past Count is passed on to
            // _innerList.Insert.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "The index can not be negative");
            }
            // The caller's index stays readable through InsertingVisualIndex even after
            // BeforeInsert replaces it, and the finally resets it to -1.
            _insertingVisualIndex = index;
            try
            {
                index = BeforeInsert(index);
                AddInternal(entityView, index, addState);
            }
            finally
            {
                _insertingVisualIndex = -1;
            }
        }

        /// <summary>
        /// Maps the visual index to an entity index
        /// </summary>
        /// <param name="index">The index.</param>
        protected virtual int BeforeInsert(int index)
        {
            // By default the visual index is the entity index; the result goes to AddInternal,
            // where a negative value would append instead of insert.
            return index;
        }

        protected int InsertingVisualIndex
        {
            get
            {
                return _insertingVisualIndex;
            }
        }

        protected bool IsAddingNew
        {
            get
            {
                // True during AddEntity, InsertEntity and AddInternal, including when they are
                // nested.
                return _isAddingNew > 0;
            }
        }

        internal object AddingNewView
        {
            get
            {
                // Non-null only while AddInternal is running.
                return _addingNewView;
            }
        }

        object IListViewBaseInternal.AddingNewView
        {
            get
            {
                return AddingNewView;
            }
        }


        internal ListViewAddState? AddingState
        {
            get
            {
                // Null unless an add is in progress.
                return _addingState;
            }
        }

        /// <summary>
        /// Gets the adding state.
        /// </summary>
        ListViewAddState? IListViewBaseInternal.AddingState
        {
            get
            {
                return this.AddingState;
            }
        }

        /// <summary>
        /// Steps in order: validate and register the adapter and take a backup, get the entity,
        /// append or insert it, run the After hooks, then increment _version. The finally flushes
        /// deferred raises and resets every flag, even when the add was refused or threw.
        /// </summary>
        private int AddInternal(object entityView, int index, ListViewAddState addState)
        {
            _isNotify = true;
            _isAddingNew++;
            _addingState = addState;
            _addingNewView = entityView;
            try
            {
                object realItem = null;
                try
                {
                    // A refusal returns -1 with nothing inserted; no backup is taken either,
                    // because BeforeAddInternal stops before CreateBackup.
                    if (!BeforeAddInternal(entityView, index))
                    {
                        entityView = null;
                        return -1;
                    }

                    realItem = this.GetAddedEntity(entityView);

                    if (index < 0)
                    {
                        // IList.Add returns the new position; with 3 existing items the result is
                        // 3, and that is the value returned.
                        index = _innerList.Add(realItem);
                    }
                    else
                    {
                        _innerList.Insert(index, realItem);
                    }

                    // Runs after the entity is already in the list, so the hooks see it at index.
                    AfterAddInternal(entityView, index, addState);

                    _version++;
                    return index;
                }
                catch (IWWarningException exception)
                {
                    // A warning with a message is rethrown to the caller; an empty message means
                    // the add is quietly rolled back by removing the entity and returning -1.
                    if (!string.IsNullOrEmpty(exception.Message))
                    {
                        throw;
                    }
                    else
                    {
                        entityView = null;
                        _innerList.Remove(realItem);
                        realItem = null;
                    }
                }
                return -1;
            }
            finally
            {
                // Each queued raise goes to Owner with DependOnCurrentItem inserted at its index;
                // for example, "Orders.Total" at index 6 becomes "Orders.CurrentItem.Total".
                foreach (var container in _raisePropertiesDuringAddingWhichNeedToDeferred)
                {
                    var name = container._propertyName.Insert(container._index, DependOnCurrentItem);
                    this.Owner.RaiseDependOnProperties(container._sender, container._child, name);
                }
                _raisePropertiesDuringAddingWhichNeedToDeferred.Clear();
                _addingNewView = null;
                _addingState = null;
                _isNotify = false;
                _isAddingNew--;
            }
        }

        /// <summary>
        /// Raises queued here wait for the end of the next AddInternal call, even when they are
        /// queued outside an add.
        /// </summary>
        protected void DeferRaisePropertyDuringAdding(object sender, object child, string propertyName, int index)
        {
            this._raisePropertiesDuringAddingWhichNeedToDeferred.Add(new DeferContainer(sender, child, propertyName, index));
        }

        protected virtual object GetAddedEntity(object entityView)
        {
            // By default the stored item is the factory's entity for the view; overrides can store
            // something else.
            return AdapterFactory.GetEntity(entityView);
        }

        /// <summary>
        /// Only an EditableAdapterBase is accepted; any other object throws ArgumentException.
        /// </summary>
        private bool BeforeAddInternal(object value, int index)
        {
            var adapter = value as EditableAdapterBase;
            if (adapter != null)
            {
                // The subclass veto runs before anything is registered, so a refused view is not
                // registered under this list.
                if (!BeforeAdd(value, index))
                {
                    return false;
                }
                // The adapter is registered under the owner property name, or under "Item[]" when
                // there is none.
                var name = this.OwnerPropertyName ?? ListViewBase<TEntityView>.ItemProperty;
                AdapterFactory.RegisterAdapter(adapter, this, name);

                // Binds the adapter to its entity in the factory only if the factory does not know
                // that entity yet.
                if (!AdapterFactory.ContainsKeyAdapter(adapter.Entity))
                {

                    AdapterFactory.UpdateAdapter(adapter, adapter.Entity, null);
                }

            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The list can not handle other object that views such as '{0}'. Type de l'objet actuel : '{1}'",
                                                           typeof(TEntityView), value.GetType()));
            }
            // The backup is taken after validation and registration, just before AddInternal
            // changes the inner list.
            CreateBackup();

            return true;
        }

        /// <summary>
        /// The view must implement IUpdatableObjectInternal; it becomes an adding object only for
        /// the Adding state, and the subclass AfterAdd hook runs after that.
        /// </summary>
        protected virtual void AfterAddInternal(object value, int index, ListViewAddState addState)
        {
            ((IUpdatableObjectInternal)value).TransformToAddingObject(addState == (ListViewAddState?)ListViewAddState.Adding);
            AfterAdd(value, index, addState);
        }
        /// <summary>
        /// Subclass veto for adds; returning false makes AddInternal return -1.
        /// </summary>
        protected virtual bool BeforeAdd(object value, int index)
        {
            return true;
        }

        /// <summary>
        /// Empty hook for subclasses; runs once the entity is in the list and the view has been
        /// transformed.
        /// </summary>
        protected virtual void AfterAdd(object value, int index, ListViewAddState addState)
        {
        }

        public bool IsFixedSize
        {
            get
            {
                return _innerList.IsFixedSize;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Read-only if either the inner list or the base flag says so.
                return _innerList.IsReadOnly || base.IsReadOnly; // Undelying FrameWorks implementation
            }
            set
            {
                // While the inner list is read-only the setter is ignored, so the list can never
                // be switched to writable.
                if (!_innerList.IsReadOnly)
                {
                    base.IsReadOnly = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if a remove new item apply
        /// </summary>
        internal bool IsRemovingNewItem
        {
            // True only during an accepted removal of an item that was adding or added.
            get { return _isRemovingItem && _isRemovingNewItem; }
        }

        /// <summary>
        /// Gets a value indicating if a remove item apply
        /// </summary>
        protected internal bool IsRemovingItem
        {
            get { return _isRemovingItem; }
        }

        /// <summary>
        /// Central removal used by Clear, Remove and RemoveAt; _isNotify is raised for the whole
        /// call and lowered in the finally.
        /// </summary>
        private void RemoveInInnerList(object realRemovedItem)
        {
            _isNotify = true;
            try
            {
                var value = (UpdatableObjectBase)AdapterFactory.GetAdapter(realRemovedItem, this);
                // An item still being added is not removed here: its edit is canceled and the
                // method returns without touching _innerList.
                if (value.IsAdding && !value.IsCancelingEdit)
                {
                    value.CancelEdit();
                    return;
                }

                // A nested call made during a removal falls through and removes nothing.
                if (!_isRemovingItem)
                {
                    _isRemovingNewItem = value.IsAdding || value.IsAdded;
                    _isRemovingItem = true;
                    try
                    {
                        // Flagged deleted before BeforeRemove; the flag is cleared again if the
                        // removal is refused.
                        value.IsDeletedInternal = true;

                        if (BeforeRemove(value))
                        {
                            // Pending edits on the item are canceled; for an item that is not
                            // being added, the list then starts its own edit and backup so the
                            // removal can be undone.
                            value.CancelEdit();
                            if (!value.IsAdding)
                            {
                                DisableAllOwnerPreviewEdit();
                                try
                                {
                                    BeginEdit();
                                }
                                finally
                                {
                                    EnableAllOwnerPreviewEdit();
                                }
                                CreateBackup();
                            }
                            // The index is looked up only after the hooks have run, and is then
                            // passed to AfterRemove as the item's former position.
                            var index = GetIndexFromEntity(realRemovedItem);
                            _innerList.RemoveAt(index);

                            this.AfterRemove(value, index);
                            _version++;
                        }
                        else
                        {
                            // A refused removal clears the deleted flag again, so the item stays
                            // as it was.
                            value.IsDeletedInternal = false;
                        }
                        return;
                    }
                    finally
                    {
                        _isRemovingItem = false;
                        _isRemovingNewItem = false;
                    }
                }
            }
            finally
            {
                _isNotify = false;
            }
        }

        /// <summary>
        /// Gets the attribut from an index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        protected virtual object GetEntityFromIndex(int index)
        {
            // Overridable mapping from an index to an entity, used by the indexer, RemoveAt and
            // Clear.
            return _innerList[index];
        }

        protected virtual int GetIndexFromEntity(object realItem)
        {
            // Reverse mapping used by IndexOf, Remove and RemoveInInnerList; the default
            // IList.IndexOf gives -1 when the entity is absent.
            return _innerList.IndexOf(realItem);
        }

        /// <summary>
        /// Before remove.
        /// </summary>
        /// <param name="item">The item.</param>
        protected virtual bool BeforeRemove(object item)
        {
            // Subclass veto for removals; returning false keeps the item.
            return true;
        }

        private void EnableAllOwnerPreviewEdit()
        {
            // Walks up the owner chain to the root and re-enables preview edit on each owner that
            // supports it; each call comes after a matching Disable call.
            for (var parent = Owner; parent != null; parent = parent.Owner)
            {
                var ownerAddingObject = parent as IPreviewEditForAddingObject;
                if (ownerAddingObject != null)
                {
                    ownerAddingObject.EnableRoutedEventPreviewEdit();
                }
            }
        }

        private void DisableAllOwnerPreviewEdit()
        {
            // Same walk as EnableAllOwnerPreviewEdit; used to silence owners while this list calls
            // BeginEdit.
            for (var parent = Owner; parent != null; parent = parent.Owner)
            {
                var ownerAddingObject = parent as IPreviewEditForAddingObject;
                if (ownerAddingObject != null)
                {
                    ownerAddingObject.DisableRoutedEventPreviewEdit();
                }
            }
        }

        /// <summary>
        /// Empty hook that receives the removed view and the index it had.
        /// </summary>
        protected virtual void AfterRemove(object value, int index)
        {
        }

        public void Remove(object value)
        {
            var realRemovedItem = AdapterFactory.GetEntity(value);
            // A view whose entity is not in the list is ignored without an error.
            if (GetIndexFromEntity(realRemovedItem) < 0)
            {
                return;
            }
            RemoveInInnerList(realRemovedItem);
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index is handled by GetEntityFromIndex, which by default indexes the
            // inner list.
            var realRemovedItem = GetEntityFromIndex(index);
            RemoveInInnerList(realRemovedItem);
        }

        object IList.this[int index]
        {
            get
            {
                // Returns the adapter from the typed indexer, not the raw entity.
                return this[index];
            }
            set
            {
                // Stores the entity the factory maps the value to.
                _innerList[index] = AdapterFactory.GetEntity(value);
            }
        }

        bool IList.Contains(object value)
        {
            // The cast means an argument of another type throws InvalidCastException instead of
            // returning false.
            return Contains((TEntityView)value);
        }

        public void CopyTo(Array array, int index)
        {
            // Writes views, not entities, starting at array position index; reading each view
            // through the indexer may reattach its owner.
            for (var i = 0; i < Count; i++)
            {
                array.SetValue(this[i], i + index);
            }
        }

        [NotifyPropertyChangedOptions(false)]
        public int Count
        {
            get
            {
                // Reports 0 while CreatingView is set, which hides the items; the enumerator also
                // stops in that state.
                return CreatingView ? 0 : _innerList.Count;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                // Passed straight through from the inner list.
                return _innerList.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return _innerList.SyncRoot;
            }
        }

        void IEditableAdapterBase.InitializeEntity(object entity)
        {
            InitializeEntity(entity);
        }

        protected void InitializeEntity(object entity)
        {
            // Passing the list already held does nothing; a different list after initialization
            // throws.
            if (entity != _innerList)
            {
                if (_innerList != null)
                {
                    throw new ArgumentException("The list was already initialized !");
                }
                Initialize((IList)entity);
            }
        }

        internal override void AfterSetOwner()
        {
            base.AfterSetOwner();

            // Once the list is detached from its owner, it is removed from the factory's
            // registrations.
            if (Owner == null)
            {
                AdapterFactory.TryUnregisterAdapter(this);
            }
        }


        protected virtual void Initialize(IList innerList)
        {
            // Replaces the list and tells the factory to rebind this adapter from the previous
            // list, which is null the first time, to the new one.
            var prevEntity = _innerList;
            _innerList = innerList;
            _adapterFactory.UpdateAdapter(this, innerList, prevEntity);
        }

        void IEditableAdapterBase.InitializeAdapterFactory(EditableAdapterFactory factory)
        {
            InitializeAdapterFactory(factory);
        }

        protected void InitializeAdapterFactory(EditableAdapterFactory factory)
        {
            // Has to be called before Initialize, which uses the factory.
            _adapterFactory = factory;
        }

        object IEditableAdapterBase.Entity
        {
            get
            {
                return Entity;
            }
        }

        protected internal IList Entity
        {
            // ReSharper disable ConvertToAutoProperty
            get
            {
                // The raw inner entity list; null before Initialize.
                return _innerList;
            }
            // ReSharper restore ConvertToAutoProperty
        }

        Type IEditableAdapterBase.EntityType
        {
            get
            {
                return EntityType;
            }
        }

        protected Type EntityType
        {
            get
            {
                // Runtime type of the inner list, so it needs the list to be initialized.
                return _innerList.GetType();
            }
        }

        #region IList<TEntityView> Members

        int IList<TEntityView>.IndexOf(TEntityView item)
        {
            // Goes to the object IndexOf, which maps through the factory.
            return IndexOf(item);
        }

        void IList<TEntityView>.Insert(int index, TEntityView entityView)
        {
            Insert(index, entityView);
        }

        void IList<TEntityView>.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        #endregion IList<TEntityView> Members

        #region ICollection<TEntityView> Members

        /// <summary>
        /// Typed access to the views stored in the list.
        /// </summary>
        public TEntityView this[int index]
        {
            get
            {
                // Gets the adapter for the entity and, if it currently belongs to another owner,
                // reattaches it to this list under OwnerPropertyName.
                var adapter = AdapterFactory.GetAdapter(GetEntityFromIndex(index), this);
                var childAdapter = adapter as OwnedBindableObjectBase;
                if (childAdapter != null && !this.Equals(childAdapter.Owner))
                {
                    AdapterFactory.UpdateOwnerOfAdapter(adapter, this, OwnerPropertyName);

                }
                return (TEntityView)adapter;
            }
            set
            {
                // Values that are not IEditableAdapter, including null, are ignored with no error;
                // otherwise their entity replaces the one at index.
                var editableAdapter = value as IEditableAdapter;
                if (editableAdapter != null)
                {
                    _innerList[index] = editableAdapter.Entity;
                    _version++;
                }
            }
        }

        void ICollection<TEntityView>.Add(TEntityView entityView)
        {
            Add(entityView);
        }

        void ICollection<TEntityView>.Clear()
        {
            Clear();
        }

        bool ICollection<TEntityView>.Contains(TEntityView item)
        {
            return Contains(item);
        }

        void ICollection<TEntityView>.CopyTo(TEntityView[] array, int arrayIndex)
        {
            CopyTo(array, arrayIndex);
        }

        int ICollection<TEntityView>.Count
        {
            get { return Count; }
        }

        /// <summary>
        /// Change counter that subclasses can compare to detect changes.
        /// </summary>
        protected int Version
        {
            get
            {
                return _version;
            }
        }

        bool ICollection<TEntityView>.IsReadOnly
        {
            // Takes only the inner list into account, unlike the public IsReadOnly, which also
            // checks the base flag.
            get { return _innerList.IsReadOnly; }
        }

        bool ICollection<TEntityView>.Remove(TEntityView item)
        {
            // Returns false when the view's entity is not present; otherwise removes it by index.
            var index = IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }

        #endregion ICollection<TEntityView> Members

        #region IBusinessResultEntitySource Members

        object IBusinessResultEntitySource.GetEntity()
        {
            return Entity;
        }

        bool IBusinessResultEntitySource.IsRootNode
        {
            get
            {
                // A list is never reported as a root node.
                return false;
            }
        }

        #endregion

        #region IEnumerable<TEntityView> Members

        IEnumerator<TEntityView> IEnumerable<TEntityView>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns a new Enumerator tied to this list's current version.
        /// </summary>
        protected IEnumerator<TEntityView> GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }
        #endregion IEnumerable<TEntityView> Members

        /// <summary>
        /// The enumerator records _version when created and throws if the list changes afterwards.
        /// </summary>
        [Serializable]
        internal struct Enumerator : IEnumerator<TEntityView>
        {
            [NonSerialized]
            private readonly ListViewBase<TEntityView> list;
            private int index;
            private readonly int version;
            private TEntityView current;

            internal Enumerator(ListViewBase<TEntityView> list)
            {
                this.list = list;
                index = 0;
                version = list._version;
                current = default(TEntityView);
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// Yields nothing while the list is creating its view; otherwise reads views through
            /// the indexer while the version matches.
            /// </summary>
            public bool MoveNext()
            {
                if (list.CreatingView)
                {
                    return false;
                }

                if (version == list._version && index < list.Count)
                {
                    current = list[index];
                    index++;
                    return true;
                }
                return MoveNextRare();
            }

            private bool MoveNextRare()
            {
                // Reached at the end or when the version has changed; a change throws, and the end
                // sets index to Count + 1 as a marker.
                if (version != list._version)
                {
                    throw new InvalidOperationException("Invalid Failed Version");
                }
                index = list.Count + 1;
                current = default(TEntityView);
                return false;
            }

            public TEntityView Current
            {
                get
                {
                    return current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    // The untyped Current throws before the first MoveNext (index 0) and after the
                    // end (Count + 1); the typed Current does not check and returns default there.
                    if (index == 0 || (index == list.Count + 1))
                    {
                        throw new InvalidOperationException("InvalidOperation_EnumOpCantHappen");
                    }
                    return Current;
                }
            }

            void IEnumerator.Reset()
            {
                // Reset also fails if the list has changed since the enumerator was created.
                if (version != list._version)
                {
                    throw new InvalidOperationException("InvalidOperation_EnumFailedVersion");
                }
                index = 0;
                current = default(TEntityView);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal sealed override void ApplyBufferOn(object instance, bool isCopyChildren)
        {
            // Pairs the entities of this list with the target list by position: entity i's child
            // adapter applies its buffer to instance[i] and copies its children too. Deleted
            // children and entities without an adapter are skipped.
            if (instance != null)
            {
                var entityList = (IList)instance;
                for (var i = 0; i < Entity.Count; i++)
                {
                    IEditableAdapterBase childAdapter;
                    if (AdapterFactory.TryGetAdapter(Entity[i], out childAdapter))
                    {
                        var child = (EditableAdapterBase)childAdapter;
                        if (child.IsDeleted)
                        {
                            continue;
                        }
                        child.ApplyBufferOn(entityList[i], true);
                    }
                }
            }
        }

        protected void SetToModifying()
        {
            // Marks the owner as having changes; this needs a non-null Owner.
            Owner.SetEditState(EditState.WithChanges);
        }

        public override OwnedEditableObjectBase GetViewFromEntityKey(EntityKey entityKey)
        {
            // Searches the children depth-first in order and returns the first view that matches
            // the key, or null if none does.
            if (ChildrenCount > 0)
            {
                for (var i = 0; i < ChildrenCount; i++)
                {
                    var child = GetChildren(i).GetViewFromEntityKey(entityKey);
                    if (child != null)
                    {
                        return child;
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Set while the view is being built; Count and the enumerator treat the list as empty
        /// until it is cleared.
        /// </summary>
        internal bool CreatingView { get; set; }
    }

    // ReSharper disable ConvertToConstant.Global
    public abstract class ListViewBase : OwnedEditableObjectBase
    {
        /// <summary>
        /// Non-generic base that holds the property-path markers shared by all list views.
        /// </summary>
        protected ListViewBase()
        {
        }


        /// <summary>
        /// Utilisé dans le cas du binding compilé
        /// 
        /// En cas de changement, il faut changer dans le fichier IWBindingList.tt la valeurs personnalisée du CALLBACK correspondant
        /// 
        /// </summary>
        protected internal static readonly string DependOnCurrentItem = ".CurrentItem";
        /// <summary>
        /// Marker text for dependencies on any item of the list.
        /// </summary>
        protected internal static readonly string DependOnAnyItemsMarker = "AnyItems";
        /// <summary>
        /// The marker wrapped in brackets, giving "[AnyItems]".
        /// </summary>
        protected internal static readonly string DependOnAnyItems = "[" + ListViewBase.DependOnAnyItemsMarker + "]";

    }

    // ReSharper restore ConvertToConstant.Global
}
