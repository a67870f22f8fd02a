using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Lanlavik.Data.Internal;
using System.Security;

namespace Lanlavik.Data
{
    /// <summary>
    /// Creates and keeps the editable adapters of wrapped entities.
    /// </summary>
    public abstract class EditableAdapterFactory
    {
        /// <summary>
        /// Starts in Browse, so TryUnregisterAdapter releases adapters at once until SetState moves
        /// the factory to another state.
        /// </summary>
        private EditableAdapterFactoryState _state = EditableAdapterFactoryState.Browse;
        /// <summary>
        /// One adapter per wrapped entity, keyed by the entity's own Equals and GetHashCode.
        /// </summary>
        private readonly Dictionary<object, IEditableAdapterBase> _adapters = new Dictionary<object, IEditableAdapterBase>();
        /// <summary>
        /// The adapter that filled the table while it was empty; CleanAdapters never releases it.
        /// </summary>
        private IEditableAdapterBase _owner;
        /// <summary>
        /// Filled by RegisterAdapterType, and by the NeedAdapterTypes handlers on the first
        /// GetAdapterType call.
        /// </summary>
        private Dictionary<Type, Type> _adapterTypes = new Dictionary<Type, Type>();
        private bool _adapterTypesAsked;

        /// <summary>
        /// Raised when the factory needs the registered adapter types.
        /// </summary>
        public event EventHandler<GetAdapterTypesEventArgs> NeedAdapterTypes;

        /// <summary>
        /// Constructor
        /// </summary>
        protected EditableAdapterFactory()
        {
        } 
        /// <summary>
        /// Clean the list of Adapters 
        /// and destroy Adapters not used
        /// </summary>
        private void CleanAdapters()
        {
            // destroy of unused Adapters to save memory
            TraceData.CleanAdapters_Begin(this);

            // Snapshot the values because UnregisterAdapter removes entries, and removing while
            // enumerating Values would throw.
            IEditableAdapterBase[] adapterList = Adapters.Values.ToArray();
            for (int indexAdapter = adapterList.Length - 1; indexAdapter >= 0; indexAdapter--)
            {
                IEditableAdapterBase adapter = adapterList[indexAdapter];
                if (adapter.Equals(_owner))
                {
                    continue;
                }
                // Only owned adapters whose owner is null are released; other adapters stay in the
                // table.
                OwnedBindableObjectBase ownedsBindableObject = adapter as OwnedBindableObjectBase; 
                if (ownedsBindableObject != null && ownedsBindableObject.Owner == null)
                {
                    UnregisterAdapter(adapter);
                }
            }
            TraceData.CleanAdapters_End(this);
        }

        /// <summary>
        /// Try to unregistered the adapter when its entity is deleted by another adapter.
        /// Only during browse state, because during edition state, its necessary to wait for AcceptChanges
        /// </summary>
        internal void TryUnregisterAdapter(IEditableAdapterBase adapter)
        {
            // Outside Browse the adapter stays registered; CleanAdapters releases it once SetState
            // returns to Browse and its owner is null.
            if (_state == EditableAdapterFactoryState.Browse)
            {
                UnregisterAdapter(adapter);
            }
        }

        private void UnregisterAdapter(IEditableAdapterBase adapter)
        {
            OwnedBindableObjectBase ownerObject = adapter as OwnedBindableObjectBase;
            if (ownerObject != null)
            {
                // The finally keeps EndDeletingChildrens paired with BeginDeletingChildrens even
                // if detaching a child throws.
                ownerObject.BeginDeletingChildrens();
                try
                {
                    // Going from the last index down keeps the remaining indices valid if
                    // detaching a child shrinks the list.
                    for (int indexChild = ownerObject.ChildrenCount - 1; indexChild >= 0; indexChild--)
                    {
                        IWorkingStateOwned child = ownerObject.GetChildren(indexChild);
                        child.SetOwner(null);
                    }
                }
                finally
                {
                    ownerObject.EndDeletingChildrens();
                }
            }
            // A null adapter is ignored. Removal uses the adapter's current Entity as the key.
            if (adapter != null)
            {
                Adapters.Remove(adapter.Entity);
                TraceData.UnregisterAdapter(this, adapter);
            }
        }

        /// <summary>
        /// Update the state of adapter factory
        /// </summary>
        /// <param name="newState">current state</param>
        protected void SetState(EditableAdapterFactoryState newState)
        {
            // Setting the same state again does nothing, so CleanAdapters runs only on a
            // transition into Browse.
            if (_state != newState)
            {
                _state = newState;
                TraceData.AdapterStateChanged(this, newState);
                if (newState == EditableAdapterFactoryState.Browse)
                {
                    CleanAdapters();
                }
            }
        }

        /// <summary>
        /// State of adapter factory
        /// </summary>
        /// <returns>state of adapter factory</returns>
        internal EditableAdapterFactoryState GetState()
        {
            return _state;
        }

        /// <summary>
        /// Return the adapters dictionary.
        /// </summary>
        protected Dictionary<object, IEditableAdapterBase> Adapters
        {
            get
            {
                return _adapters;
            }
        }


        internal void UpdateOwnerOfAdapter(IEditableAdapterBase adapter, OwnedBindableObjectBase owner, string propertyName)
        {
            // Adapters that are not OwnedBindableObjectBase get no owner and are not traced.
            OwnedBindableObjectBase ownedAdapter = adapter as OwnedBindableObjectBase;
            if (ownedAdapter != null)
            {
                ownedAdapter.SetOwner(owner);
                ownedAdapter.SetOwnerPropertyName(propertyName);
                TraceData.UpdateOwnerOfAdapter(this, adapter, owner, propertyName);
            }
        }

        /// <summary>
        /// Register the attached adapater the Factory's table, so when the entity will change, adapter's table will be updated in needs,
        /// and the owner is setting to the adapter
        /// Just for ancestors Factory to call
        /// </summary>
        /// <param name="adapter">Adapter</param>
        /// <param name="owner">Owner of the adapter</param>
        /// <param name="propertyName">name of the property of the owner which is the owner of the adapter</param>
        public void RegisterAdapter(IEditableAdapterBase adapter, OwnedBindableObjectBase owner, string propertyName)
        {
            if (adapter == null)
            {
                throw new ArgumentNullException("adapter");
            }

            this.UpdateOwnerOfAdapter(adapter, owner, propertyName);
            adapter.InitializeAdapterFactory(this);
            TraceData.RegisterAdapter(this, adapter, owner, propertyName);
        }

        //BEGIN : SpecificList => needs dependencies on Edtiable Adapters
        internal void UpdateAdapter(IEditableAdapterBase adapter, object current, object previousCurrent)
        {
            //LINK : suppression de l'ancien élément
            if (previousCurrent != null)
            {
                // The old key is removed first so that passing the same entity as previous and
                // current does not make Add throw on a duplicate key.
                _adapters.Remove(previousCurrent);
            }

            //Le Current a pu être retiré si SetCurrentToDeleteview a était appelé
            if (current != null)
            {
                // The adapter that fills an empty table becomes _owner and is exempt from
                // CleanAdapters.
                if (_adapters.Count == 0)
                {
                    _owner = adapter;
                }
                // Add throws ArgumentException if current is already mapped.
                _adapters.Add(current, adapter);
                TraceData.AdapterUpdatedAndAdded(this, adapter);
            }
        }

        /// <summary>
        /// Gets the Adapter corresponding to the wrapped entity
        /// </summary> 
        /// <param name="entity">object wrapped</param> 
        /// <param name="owner">Owner of the Adapter</param>
        /// <returns>Adapter corresponding to the wrapped entity </returns>
        public IEditableAdapterBase GetAdapter(object entity, OwnedBindableObjectBase owner)
        {
            IEditableAdapterBase adapter;
            // An existing adapter is returned as is: its owner is not changed and defaults are not
            // applied again.
            if (!this.TryGetAdapter(entity, out adapter))
            {
                adapter = this.CreateAdapter(entity);
                // On this path owner must not be null. The new adapter takes the owner's own
                // OwnerPropertyName.
                this.UpdateOwnerOfAdapter(adapter, owner, owner.OwnerPropertyName);
                NeedSetDefaultValues(adapter);
            }
            return adapter;
        }

        /// <summary>
        /// Try to get the adapter coresponding to the entity, if exist
        /// </summary>
        /// <param name="entity">entity 's adapter we want to know</param>
        /// <param name="adapter">out parameter, adapter of the entity </param>
        /// <returns>True, adapter exist; otherwise, false</returns>
        internal bool TryGetAdapter(object entity, out IEditableAdapterBase adapter)
        {
            // Dictionary keys cannot be null, so a null entity is rejected here.
            if (entity == null)
            {
                throw new ArgumentException("EditableAdapterFactory.TryGetAdapter : entity is null");
            }

            return _adapters.TryGetValue(entity, out adapter);
        }

        /// <summary>
        /// For a new EditableAdapterBase, defaults are set only under an ancestor that is being
        /// added. Initialization is launched only when the owner is a list.
        /// </summary>
        private static void NeedSetDefaultValues(IEditableAdapterBase adapterCreated)
        {
            var adapterBase = adapterCreated as EditableAdapterBase;
            if (adapterBase != null)
            {
                if (GetParentInAdding(adapterBase) != null)
                {
                    bool needSave;
                    // default value initialize only if the parent is in adding state
                    adapterBase.SetDefaultValues(adapterBase.Entity, out needSave);
                }

                var owner = adapterBase.Owner as IList;
                if (owner != null)
                {
                    var ownerList = adapterBase.Owner as IListViewBaseInternal;
                    // Launched when the list is not adding, or is adding this very adapter. It is
                    // not launched for other items created while an add is pending.
                    if (ownerList == null || (ownerList.AddingState == null || ownerList.AddingNewView == adapterCreated))
                    {
                        // Launch Initialization when inmemorymode of EDP is true
                        EditableAdapterBase.NeedLaunchInitialization(adapterBase);
                    }
                }
            }
        }

        /// <summary>
        /// Return the UpdatableObject if the Adapter's child is in Adding State
        /// At the time when the Owner of Adapter is set, the parent is not always the real owner
        /// </summary>
        /// <param name="adapter">the adapter</param>
        /// <returns>the parent in addinf state, if not null</returns>
        private static UpdatableObjectBase GetParentInAdding(EditableAdapterBase adapter)
        {
            var ownerList = adapter.Owner as IListViewBaseInternal;
            // While the owning list is adding a different item, this adapter is not treated as
            // part of an add.
            if (ownerList != null && ownerList.AddingState != null && ownerList.AddingNewView != adapter)
            {
                return null;
            }
            OwnedBindableObjectBase parent = adapter; 
            // Walks up the owner chain. The first UpdatableObjectBase that is adding is returned.
            // An added one ends the walk with null.
            while (parent.Owner != null)  
            { 
                parent = parent.Owner;
                UpdatableObjectBase updatableParent = parent as UpdatableObjectBase; 
                if (updatableParent != null)
                {
                    if (updatableParent.IsAdding)
                    {
                        var ownerUpdatableParent = updatableParent.Owner as IListViewBaseInternal;
                        // An adding parent whose list already reports Added counts as finished, so
                        // no defaults are set for it.
                        if (ownerUpdatableParent != null && ownerUpdatableParent.AddingState != null && (ownerUpdatableParent.AddingState == ListViewAddState.Added))
                        {
                            break;
                        }
                        return updatableParent;
                    }
                    
                    if (updatableParent.IsAdded)
                    {
                        break;
                    }
                }
            }

            return null;
        }

        internal bool ContainsKeyAdapter(object entity)
        {
            return _adapters.ContainsKey(entity);
        }

        /// <summary>
        /// Gets the list of Adapters corresponding to each elements of the list
        /// For each element of list, if there is no Adapter, one is created
        /// </summary>
        /// <param name="iList">list of wrapped entities</param>
        /// <param name="owner">Owner of the Adapter</param>
        /// <returns>list of Adapter corresponding to each of wrapped entity</returns>
        public IList GetAdapters(IList iList, OwnedBindableObjectBase owner)
        {
            // The result keeps the order of iList. A null element makes TryGetAdapter throw.
            var adapterList = new ArrayList();
            for (int index = 0; index < iList.Count; index++)
            {
                adapterList.Add(GetAdapter(iList[index], owner));
            }
            return adapterList;
        }

        internal IEnumerable<IEditableAdapterBase> GetAdapters(Func<IEditableAdapterBase, bool> predicate)
        {
            // Lazy: registering or unregistering adapters while the caller enumerates makes the
            // dictionary enumerator throw.
            foreach (IEditableAdapterBase adapter in _adapters.Values)
            {
                if (predicate(adapter))
                {
                    yield return adapter;
                }
            }
        }

        #region Adapter maps

        /// <summary>
        /// Register an adapter type with the type of their wrapped object as key
        /// Only type of EditableAdapterBase is allowed 
        /// </summary>
        /// <param name="adapterType">type of adapter</param>
        public void RegisterAdapterType(Type adapterType)
        {
            Type entityType = EditableAdapterBase.GetEntityType(adapterType);

            // An interface without an entity type is skipped without error. Any other type without
            // one throws.
            if (entityType == null && !adapterType.IsInterface) 
            
                throw new ArgumentException("EditableAdtaperFactory.RegisterAdapterType(" + adapterType.Name + ") : Only type derivated of EditableAdapterBase is allowed !");

            if (entityType != null)
            {
                RegisterAdapterType(entityType, adapterType);
            }
        }

        /// <summary>
        /// Register an list of  adapter types
        /// </summary>
        /// <param name="types"> list of types</param>
        public void RegisterAdapterType(IList<Type> types)
        {
            foreach (Type type in types)
            {
                this.RegisterAdapterType(type);
            }
        }
        /// <summary>
        /// Register an dictionary of adapter types, the key is the type of object wrapped, the value is the type of Adapter
        /// </summary>
        /// <param name="typePairs">dictionary of adapter types</param>
        public void RegisterAdapterType(IDictionary<Type, Type> typePairs)
        {
            foreach (var pair in typePairs)
            {
                this.RegisterAdapterType(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Register a Pair adaptedObject & specific adapter
        /// </summary>
        /// <param name="adaptedType">adapted type</param>
        /// <param name="adapterType">adapter type</param>
        public void RegisterAdapterType(Type adaptedType, Type adapterType)
        {
            // One adapter type per adapted type; a second registration throws instead of replacing
            // the first.
            if (_adapterTypes.ContainsKey(adaptedType))
            {
                throw new ArgumentException(adaptedType.Name + " is already registered in the factory with this type adapter ! " + _adapterTypes[adaptedType].Name);
            }

            _adapterTypes.Add(adaptedType, adapterType);
        }
        #endregion

        #region internal void InventoryOfAdapters(Type wrappedObjectType)
        /// <summary>
        /// InventoryOfAdapters
        /// </summary>
        internal void InventoryOfAdapters(Type wrappedObjectType)
        {
            // Called for its side effect: it builds the type map and caches the adapter type for
            // wrappedObjectType.
            GetAdapterType(wrappedObjectType);
        }
        #endregion
        //END : SpecificList => needs dependencies on Edtiable Adapters

        /// <summary>
        /// Gets the type of adapter attached to a wrappedObjectType
        /// </summary>
        /// <param name="wrappedObjectType">type of object wrapped</param>
        /// <returns>the type of the adapter</returns>
        protected Type GetAdapterType(Type wrappedObjectType)
        {
            Type adapterType;
            if (!_adapterTypesAsked)
            {
                _adapterTypesAsked = true;
                // Raised only once, on the first lookup; handlers subscribed later are never asked.
                if (NeedAdapterTypes != null)
                {
                    var e = new GetAdapterTypesEventArgs();
                    NeedAdapterTypes(this, e);
                    // Pairs are registered before single types, so an adapted type listed in both
                    // throws on the second registration.
                    RegisterAdapterType(e.AdaptedAdapterPairTypes);
                    RegisterAdapterType(e.AdapterTypes);
                }
            }
            _adapterTypes.TryGetValue(wrappedObjectType, out adapterType);

            // The fallback is cached, so GetDefaultAdapterType is called at most once per wrapped
            // type.
            if (adapterType == null)
            {
                adapterType = GetDefaultAdapterType(wrappedObjectType);
                _adapterTypes.Add(wrappedObjectType, adapterType);
            }
            return adapterType;
        }

        /// <summary>
        /// Returns the default adapter type.
        /// </summary>
        /// <param name="wrappedObjectType">type of object wrapped</param>
        /// <returns>the default type of the adapter</returns>
        protected abstract Type GetDefaultAdapterType(Type wrappedObjectType);

        /// <summary>
        /// Gets the wrapped entity of an adapter
        /// </summary>
        /// <param name="item">adapter</param>
        /// <returns>entity wrapped</returns>
        public object GetEntity(object item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            var editableAdapterBase = item as EditableAdapterBase;
            if (editableAdapterBase == null)
            {
                // WARNING : this case implies a change on Adapter Factory knowledge of IBindableList => TextBox do not call this case...
                throw new NotImplementedException(string.Format(CultureInfo.CurrentUICulture, "EditableAdapterFactory.GetEntity error for the Type '{0}'", item.GetType().FullName));
            }

            return editableAdapterBase.Entity;
        }

        private IEditableAdapterBase CreateAdapter(object wrappedObject)
        {
            // An entity that is already an adapter serves as its own adapter, and the
            // initialization below is skipped.
            IEditableAdapterBase adapter = wrappedObject as IEditableAdapterBase;
            if (adapter == null)
            {
                Type objectType = wrappedObject.GetType();
                // The adapter type needs a public parameterless constructor for
                // Activator.CreateInstance.
                adapter = (IEditableAdapterBase)Activator.CreateInstance(GetAdapterType(objectType));
                adapter.InitializeAdapterFactory(this);
                adapter.InitializeEntity(wrappedObject);
            }
            TraceData.CreateAdapter(this, adapter);

            return adapter;
        }

        /// <summary>
        /// The same instance as Adapters; changes made through either are shared.
        /// </summary>
        internal Dictionary<object, IEditableAdapterBase> InternalAdapters { get { return _adapters; } }

    }

    /// <summary>
    /// EditableAdapterFactory complete the list of adapter maps. 
    /// </summary>
    public class GetAdapterTypesEventArgs : EventArgs
    {
        /// <summary>
        /// Filled by NeedAdapterTypes handlers and read once by GetAdapterType.
        /// </summary>
        private readonly List<Type> _adapterTypes = new List<Type>();

        private readonly Dictionary<Type, Type> _adaptedAdapterPairTypes = new Dictionary<Type, Type>();

        ///<summary>
        /// Returns the list of Types of the adapters.
        ///</summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<Type> AdapterTypes
        {
            get { return _adapterTypes; }
        }

        ///<summary>
        /// Gets a dictionary of adapted objects to adapters .
        ///</summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public Dictionary<Type, Type> AdaptedAdapterPairTypes
        {
            get { return _adaptedAdapterPairTypes; }
        }
    }
}
