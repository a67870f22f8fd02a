using System;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using Lanlavik.Data.MetaData;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Backup;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe abstraite générique qui définit les accés aux données.
    /// </summary>
    /// <remarks>
    /// Ne peut être hérité par une classe dans le même assembly que IW.
    /// </remarks>
    [TypeDescriptionProvider(typeof(EditableTypeDescriptionProvider))]
    public abstract class EditableAdapterBase : UpdatableObjectBase, IEditableAdapterInternal, IBusinessResultEntitySource, ITypeMetaDataProvider
    {
        private bool _canViewIsRecordable = true;

        /// <summary>
        /// Holds edits not yet applied to the entity, keyed by wrapped property; a key with a null
        /// value still means the property was changed.
        /// </summary>
        private readonly Dictionary<PropertyInfo, object> _changedProperties;
        /// <summary>
        /// Remembers the last view handed out per property so a replaced view can be detached from
        /// this owner and the change raised only once.
        /// </summary>
        private readonly Dictionary<PropertyInfo, object> _lastReferences = new Dictionary<PropertyInfo, object>();
        private EditableAdapterMetaData _metaData;
        private EditableAdapterFactory _editableAdapterFactory;
        private const string ERROR_MSG = "The property {0} is not referenced in the metadata of {1}";
        private object _current;
        private bool _isDefaultValuesIndicated;
        private Type _entityType;
        private object _updatingEntity;
        /// <summary>
        /// Set while all properties are being raised, so dependent-property notifications are
        /// suppressed during that pass.
        /// </summary>
        private bool _isRaisePropertiesChanged = false;
        /// <summary>
        /// Set while buffered values are written to an instance, so the entity's own change events
        /// are not echoed back as view changes.
        /// </summary>
        private bool _inApplyBufferOnInstance;
        /// <summary>
        /// Names written during a nested chain of writes; dependencies are raised once, by the
        /// outermost write only.
        /// </summary>
        private readonly Dictionary<string, string> _allRaiseProperties = new Dictionary<string, string>();
        private bool _isInitializionLaunched;
        /// <summary>
        /// Depth of nested writes; only the call that brings it back from 1 raises dependencies and
        /// clears the pending names.
        /// </summary>
        private int _counterWriteProperty = 0;

        /// <summary>
        /// Retrieves the metadata of current editable object
        /// </summary>
        internal EditableAdapterMetaData MetaData
        {
            get
            {
                return _metaData;
            }
            set
            {
                _metaData = value;
            }
        }

        EditableAdapterMetaData ITypeMetaDataProvider.MetaData
        {
            get { return this.MetaData; }
        }

        /// <summary>
        /// Récupération du <see cref="EditableAdapterFactory"/>.
        /// </summary>
        protected EditableAdapterFactory AdapterFactory
        {
            get { return _editableAdapterFactory; }
        }

        EditableAdapterFactory IEditableAdapterBaseInternal.AdapterFactory
        {
            get { return AdapterFactory; }
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="EditableAdapterBase"/> possédant les comportements par défaut.
        /// </summary>
        protected EditableAdapterBase(Type entityType)
        {
            _changedProperties = new Dictionary<PropertyInfo, object>();
            EntityType = entityType;
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="EditableAdapterBase"/> possédant les comportements par défaut.
        /// </summary>
        protected EditableAdapterBase(Type wrappedObjectType, EditableAdapterFactory editableAdapterFactory)
            : this(wrappedObjectType)
        {
            _editableAdapterFactory = editableAdapterFactory;
        }

        /// <summary>
        /// Représente le message de l'interface utilisateur pour une suppression.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public virtual string DeleteRequestMessage
        {
            get { return Lanlavik.FrameworkResources.Instance.GetString("Main.ShowDeletingWarning"); }
        }

        /// <summary>
        /// Représente le message de l'interface utilisateur pour une annulation (<see cref="UpdatableObjectBase.CancelEdit"/>).
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public virtual string CancelRequestMessage
        {
            get { return Lanlavik.FrameworkResources.Instance.GetString("Main.ShowCancelingWarning"); }
        }

        private void ChangedPropertiesClear()
        {
            // On vide toujours les propriétés changées dans le cas d'une annulation d'édition.
            _changedProperties.Clear();
            // Any cleared edit makes the cached copy stale, here and in every owner up the chain.
            InvalidUpdatingEntity();
        }

        /// <summary>
        /// Drops the cached copy on this adapter and walks up the owners, stepping over a list
        /// owner to reach its own owner, because each ancestor's copy includes this child's edits.
        /// </summary>
        private void InvalidUpdatingEntity()
        {
            _updatingEntity = null;

            OwnedEditableObjectBase owner = Owner;
            if (owner != null)
            {
                IListViewBase listViewBase = owner as IListViewBase;
                if (listViewBase != null)
                {
                    owner = listViewBase.Owner as OwnedEditableObjectBase;
                }

                if (owner != null)
                {
                    ((EditableAdapterBase)owner).InvalidUpdatingEntity();
                }
            }
        }

        /// <summary>
        /// Vérifie que la propriété est une propriété connue.
        /// </summary>
        /// <param name="propertyName">Le nom de la propriété.</param>
        /// <returns>True si valide sinon faux.</returns>
        /// <remarks>
        /// Assure que toutes les propriétés inexistantes sont lancées.
        /// </remarks>
        protected override bool VerifyProperty(string propertyName)
        {
            // La propriété est invalide si elle ne peut pas être retrouvée par la réflexion.
            if (!base.VerifyProperty(propertyName))
            {
                return false;
            }

            return true;
        }

        [Conditional("DEBUG")]
        private void CheckProperty(string propertyName, ref bool isVerified)
        {
            isVerified = _metaData.ContainsPropertyInfoByName(propertyName);
            if (!isVerified)
            {
                string errorMessage = string.Format(CultureInfo.CurrentCulture, ERROR_MSG, propertyName, GetType().FullName);
            }
        }

        /// <summary>
        /// Retourne le type de l'entité du Adapter, sinon null.
        /// </summary>
        internal static Type GetEntityType(Type entityType)
        {
            Type editableAdaptetType = entityType;
            Type entityTypeInternal = null;

            // Walks up the inheritance chain and matches the generic base by name, so a type not
            // derived from the generic base yields null.
            while (editableAdaptetType != null && editableAdaptetType != typeof(object))
            {
                if (string.Equals(editableAdaptetType.Name, typeof(EditableAdapterBase<>).Name, StringComparison.Ordinal) && editableAdaptetType.GetGenericArguments().Length > 0)
                {
                    entityTypeInternal = editableAdaptetType.GetGenericArguments()[0];
                    break;
                }

                editableAdaptetType = editableAdaptetType.BaseType;
            }
            return entityTypeInternal;
        }

        void IEditableAdapterBase.InitializeEntity(object entity)
        {
            InitializeEntity(entity);
        }

        /// <summary>
        /// Initialise une entité.
        /// </summary>
        protected internal void InitializeEntity(object entity)
        {
            // An adapter binds to a single entity: passing the same instance again is accepted, a
            // different one throws.
            if (_current == null)
            {
                SetCurrent(entity);
            }
            else if (_current != entity)
            {
                throw new ArgumentException("The View was already initialized !");
            }
            if (_entityType == null)
            {
                EntityType = _current.GetType();
            }
        }

        void IEditableAdapterBase.InitializeAdapterFactory(EditableAdapterFactory factory)
        {
            InitializeAdapterFactory(factory);
        }

        /// <summary>
        /// Initialise le <see cref="EditableAdapterFactory"/>.
        /// </summary>
        protected internal void InitializeAdapterFactory(EditableAdapterFactory factory)
        {
            _editableAdapterFactory = factory;
            AfterInitializeAdapterFactory();
        }

        internal virtual void AfterInitializeAdapterFactory()
        { }

        /// <summary>
        /// Retourne la ViewModel en cours.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public object Entity
        {
            get
            {
                if (_current == null)
                {
                    if (_entityType != null)
                    {
                        // Lazily creates a default entity through its parameterless constructor;
                        // an entity type without one throws here.
                        object current = Activator.CreateInstance(_entityType);
                        BeforeSetCurrent(current);
                        SetCurrent(current);
                        AfterSetCurrent();

                        IListViewBaseInternal listView = Owner as IListViewBaseInternal;
                        // Inside a list's adding-new operation initialization is deferred, since
                        // the list launches it through the adding path instead.
                        if (listView == null || !listView.IsAddingNew)
                        {
                            // Il n'est pas nécessaire de signaler l'initialisation que dans un des 3 cas suivants :
                            // - Normal : on n'est pas dans un AddingNew d'une liste de l'entité contenant la View quel que soit son niveau de hiérarchie
                            // - La vue est dans une relation 1<>N. Dans ce cas, la liste est forcément créée bien avant l'AddingNew
                            // - La vue n'a pas de parent avec AddingNew.
                            // La relation 1<>1 n'est pas prise en compte dans ce 3ème cas car elle est appliquée à une propriété grâce au nom
                            // de la propriété du parent sur le Owner de l'enfant.
                            NeedLaunchInitialization(this);
                        }
                    }
                }
                return _current;
            }
        }

        /// <summary>
        /// Permet d'initialiser un entité avec par exemple un BeginInit pour éviter des exécution de code superflu au moment de l'affectation des propriétés.
        /// </summary>
        /// <param name="entity">L'entité à initialiser</param>
        protected virtual void BeforeSetCurrent(object entity)
        { }

        internal virtual void AfterSetCurrent()
        { }

        internal virtual void SetDefaultValues(object entity, out bool viewIsRecordable)
        {
            viewIsRecordable = false;
            // Default values may only be supplied once per adapter; a second call throws.
            if (_isDefaultValuesIndicated)
            {
                throw new NotSupportedException("The default values have already been informed");
            }

            _isDefaultValuesIndicated = true;

            this.InvalidUpdatingEntity(); // par sécurité
        }

        internal virtual void SetCurrent(object newCurrent)
        {
            if (_current != newCurrent)
            {
                INotifyPropertyChanged currentAsINPC = _current as System.ComponentModel.INotifyPropertyChanged;
                if (currentAsINPC != null)
                {
                    // Unsubscribes from the old entity first so a replaced entity can no longer
                    // raise changes on this view; the weak event manager avoids keeping the view
                    // alive through the entity.
                    PropertyChangedEventManager.RemoveHandler(currentAsINPC, CurrentAsINPC_PropertyChanged, string.Empty);
                }

                object oldCurrent = _current;
                _current = newCurrent;

                if (_editableAdapterFactory != null)
                {
                    // The factory updates its entity-to-adapter mapping before the new entity is
                    // listened to.
                    _editableAdapterFactory.UpdateAdapter(this, _current, oldCurrent);
                }

                currentAsINPC = _current as System.ComponentModel.INotifyPropertyChanged;
                if (currentAsINPC != null)
                {
                    PropertyChangedEventManager.AddHandler(currentAsINPC, CurrentAsINPC_PropertyChanged, string.Empty);
                }
            }
        }

        /// <summary>
        /// Retourne le type de la ViewModel.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public Type EntityType
        {
            get
            {
                return _entityType;
            }
            private set
            {
                _entityType = value;

                // Setting the type also reloads the metadata, so it must run before any property
                // access that relies on it.
                AfterEntityTypeInitialized();
            }
        }

        internal override void AfterSetOwner()
        {
            base.AfterSetOwner();
            if (Owner == null)
            {
                // A view detached from its owner is removed from the factory; this assumes a
                // factory was set.
                AdapterFactory.TryUnregisterAdapter(this);
            }
        }

        /// <summary>
        /// Implémente le calcul de l'étendu a prendre en compte pour les notifications de propriété.
        /// </summary>
        protected virtual void AfterEntityTypeInitialized()
        {
            _metaData = EditableAdapterMetaDataRepository.GetFor(this, GetType(), _entityType, GetMetaDataComplementary());
        }

        /// <summary>
        /// Retourne un ensemble d'informations complémentaires utilisé pour la mise en cache des MetaData associées plusieurs classes.
        /// </summary>
        /// <returns>Ensemble d'informations complémentaires sur le type associée à l'adapter.</returns>
        /// <remarks>
        /// Retourne null par défaut, car en général le <code>this.GetType()</code> qui est fournit à <see cref="EditableAdapterMetaDataRepository.GetFor"/> est le type de l'adapter
        /// et suffi à déterminer qu'elle sont les MetaData associée.
        /// </remarks>
        internal virtual TypeMetaDataRepositoryComplementary GetMetaDataComplementary()
        {
            return null;
        }

        /// <summary>
        /// Récupère l'entité résultat de l'ensemble des modifications venant de l'édition.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public override object UpdatedEntity
        {
            get { return Entity; }
        }

        /// <summary>
        /// Retourne la clé de l'entité associée à la View.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public override object KeyOfEntity
        {
            get { return Entity; }
        }

        /// <summary>
        /// Retourne :
        /// <list type="bullet">
        /// <item>En lecture : une copie profonde de l'entité sur laquelle on applique les modifications effectuées sur la <see cref="EditableAdapterBase{TEntity}"/> parente avant cette dernière à laquelle on applique les modifications de l'édition courante à la copie.</item>
        /// <item>En écriture : on applique sur l'entité original les modifications effectuées sur la <see cref="EditableAdapterBase{TEntity}"/> qu'on détruit.</item>
        /// </list>
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        protected object UpdatingEntity
        {
            get
            {
                if (_updatingEntity == null)
                {
                    // Works on a deep copy so that reading the pending result never changes the
                    // real entity; buffered values of this view and its children are then applied
                    // to the copy.
                    object updatingEntity = CloneableManager.DeepCopy<object>(Entity);

                    ApplyBufferOn(updatingEntity, true);
                    _updatingEntity = updatingEntity;
                }
                return _updatingEntity;
            }
        }

        object IEditableAdapterInternal.UpdatingEntity
        {
            get { return UpdatingEntity; }
        }

        internal override void SetValuesInternal(object entity, bool isDeepCopy)
        {
            DisableCanInvokeEvents();
            try
            {
                PropertyDescriptorCollection viewProperties = TypeDescriptor.GetProperties(this);
                // Every wrapped property must be known by name in the metadata; an unknown one
                // throws before any further values are copied.
                foreach (var kvp in this.MetaData.WrappedProperties)
                {
                    if (this.MetaData.ContainsPropertyInfoByName(kvp.Value.Name))
                    {
                        PropertyDescriptor property = viewProperties.Find(kvp.Key, false);
                        object thisValue = property.GetValue(this);
                        object entityValue = this.MetaData.GetPropertyDescriptor(kvp.Value).GetValue(entity);

                        if (!property.IsReadOnly)
                        {
                            // Writable properties go through the view setter, so they are buffered
                            // and need an active edit; equal values are skipped so no edit is
                            // started for them.
                            if (!object.Equals(entityValue, thisValue))
                            {
                                this.BeginEdit();
                                property.SetValue(this, entityValue);
                            }
                        }
                        else if (isDeepCopy)
                        {
                            OwnedEditableObjectBase view = GetChildren(kvp.Key);
                            if (view != null)
                            {
                                view.SetValuesInternal(entityValue, true);
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
            }
            finally
            {
                EnableCanInvokeEvents();
            }
        }

        internal override object GetObjectToSave()
        {
            return Entity;
        }

        /// <summary>
        /// Gestion de l'annulation. Un appel à CancelEdit doit supprimer l'ensemble des changements effectués pendant une session d'édition. Ceux-ci ne seront pas conservés dans UpdatingEntity.
        /// </summary>
        protected override void CancelEditInternal()
        {
            base.CancelEditInternal();
            ChangedPropertiesClear();
        }

        /// <summary>
        /// <para>931.A - Effectue la mise à jour vers le statut <see cref="EditState.NoChange"/> après une annulation.</para>
        /// <para>Raise les notifications de modification des propriétés.</para>
        /// </summary>
        protected override void ClearCancelEditInternal()
        {
            base.ClearCancelEditInternal();
            InvalidUpdatingEntity();
            // After a cancel all properties are raised again so bound controls show the restored
            // entity values.
            RaisePropertiesChanged();

            // Le booléen _isInitializionLaunched ne devant pas changer de valeur particulièrement quand la vue est détruite,
            // il faut faire attention que cela ne provoque pas de recherche des valeurs par défaut dans NeedSetDefaultValues.
            if (!IsDeletedInternal && !IsCancelingFromEndEdit)
            {
                // On ne repositionne pas quand on est dans une annulation directe car
                // on ne passe pas par ce traitement qui génère le comportement souhaité.
                _isInitializionLaunched = false;
            }
        }

        /// <summary>
        /// Retourne la View enfant d'une propriété, null si aucune View n'est attribuée à cette propriété ou si aucune propriété ne porte ce nom.
        /// </summary>
        /// <param name="propertyName">Le nom de la propriété pour laquelle on veut renvoyer la View.</param>
        /// <returns>La View affecte a la propriété.</returns>
        protected virtual object GetOwnedEditableObjectBaseInternal(string propertyName)
        {
            PropertyInfo propertyInfo = GetType().GetProperty(propertyName);
            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(this, null);
            }
            return null;
        }

        internal override void TransformToDeletedObject()
        {
            this.InvalidUpdatingEntity();
            // A view in a list is not tied to a single owner property, so dependent owner
            // properties are raised only for a direct child.
            if (!(Owner is IListViewBase))
            {
                RaisePropertiesForOwnerDependOn();
            }
            base.TransformToDeletedObject();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override protected void TransformToAddingObject(bool needSetDefaultValues)
        {
            base.TransformToAddingObject(needSetDefaultValues);
            bool viewIsRecordable = false;
            if (needSetDefaultValues)
            {
                SetDefaultValues(Entity, out viewIsRecordable);
                if (IsAdding)
                    CreateBackup();
            }
            NeedLaunchInitialization(this);
            // A view filled with recordable defaults starts with changes, so it can be saved
            // without a user edit; only applies while still creating.
            if (_canViewIsRecordable && viewIsRecordable && this.EditState == EditState.Creating)
            {
                BeginEdit();
                SetEditState(EditState.WithChanges);
            }
        }

        internal bool CanViewIsRecordable
        {
            get { return _canViewIsRecordable; }
            set { _canViewIsRecordable = value; }
        }

        /// <summary>
        /// Raise les notifications de l'ensemble des propriétés qui dépendent de l'UICulture.
        /// </summary>
        protected void RaiseAllDependOnUICulture()
        {
            foreach (string propertyName in _metaData.AllDependOnUICulture)
            {
                RaisePropertyChanged(propertyName); // On peut utiliser un RaisePropertyChanged car on sait que les property ne viennent pas de l'extérieure
            }
        }

        private void RaisePropertiesForOwnerDependOn()
        {
            OwnedEditableObjectBase owner = Owner;
            string ownerPropertyName = OwnerPropertyName;
            if (owner != null && ownerPropertyName != null)
            {
                foreach (var property in _metaData.AllKnownPropertiesWithNotifyDependOnProperty)
                {
                    // Names are prefixed with the owner property, e.g. "Address" and "City" give
                    // "Address.City", so the owner can match its own dependencies.
                    owner.RaiseDependOnProperties(this, this, ownerPropertyName + "." + property.Name);
                }
            }
        }

        /// <summary>
        /// Raise les notifications de l'ensemble des propriétés.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void RaisePropertiesChanged()
        {
            base.RaisePropertiesChanged();
            if (Owner == null)
            {
                // A root view being added already raised each written property through the write
                // path, so raising all of them again is skipped.
                if (IsAdding || IsAdded)
                {
                    // Lors de l'ajout on raise déjà les propriétés modifiées via la méthode RaisePropertyChanged() appelée par WriteProperty().
                    return;
                }
            }
            _isRaisePropertiesChanged = true;
            TraceData.RaisePropertiesChanged_Begin(this);
            try
            {
                foreach (var property in _metaData.AllKnownPropertiesWithAutomaticRaisePropertyChangedEvent)
                {
                    // During a cancel, properties are refreshed instead of merely raised so child
                    // associations are rebuilt from the restored entity.
                    if (!IsCancelingEdit)
                    {
                        RaisePropertyChanged(property.Name); // On peut utiliser un RaisePropertyChanged car on sait que les property ne viennent pas de l'extérieure
                    }
                    else
                    {
                        RefreshProperty(property);
                    }
                }
            }
            finally
            {
                TraceData.RaisePropertiesChanged_End(this);
                _isRaisePropertiesChanged = false;
            }
        }

        /// <summary>
        /// Rend manuellement l'objet métier.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void RefreshInternal()
        {
            base.RefreshInternal();
            RaisePropertiesChanged();
        }

        private void CurrentAsINPC_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_inApplyBufferOnInstance)
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Applique l'ensemble des modifications effectuées sur la View courante profondément.
        /// </summary>
        /// <param name="instance"> L'instance sur laquelle on applique les modifications.</param>
        /// <param name="isCopyChildren">Vrai si on veut appliquer aussi les modifications effectuées sur les enfants.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal sealed override void ApplyBufferOn(object instance, bool isCopyChildren)
        {
            _inApplyBufferOnInstance = true;
            try
            {
                // Read-only buffered entries are skipped; they are never written to the instance.
                foreach (var item in _changedProperties)
                {
                    if (item.Key.CanWrite)
                    {
                        SetEntityValue(instance, item.Key, item.Value);
                    }
                }

                if (isCopyChildren)
                {
                    for (int i = 0; i < ChildrenCount; i++)
                    {
                        OwnedEditableObjectBase childView = GetChildren(i);
                        string ownerPropertyName = childView.OwnerPropertyName;

                        // Each child applies its own buffer to the matching sub-object of the same
                        // instance, so a deep copy receives edits from the whole tree.
                        object childInstance = GetEntityValue(instance, GetPropertyInfo(ownerPropertyName));
                        childView.ApplyBufferOn(childInstance, true);
                    }
                }
            }
            finally
            {
                _inApplyBufferOnInstance = false;
            }
        }

        /// <summary>
        /// Gestion de la fin d'édition.
        /// </summary>
        protected override void EndEditInternal()
        {
            base.EndEditInternal();

            // Without metadata there is no descriptor to write through, so the buffer is neither
            // applied nor cleared.
            if (_metaData != null)
            {
                ApplyBufferOn(Entity, false);
                ChangedPropertiesClear();
            }
        }

        /// <summary>
        /// Gére l'auto-propagation de la <see cref="EditableAdapterBase{TEntity}"/> parente vers la enfante.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        protected object GetView(PropertyInfo property, object realItem)
        {
            object item = null;
            // Only values that need a view are wrapped; others are returned as they are.
            if (IsBuildView(property, realItem))
            {
                if (realItem != null)
                {
                    item = GetViewInternal(realItem);
                }

                object lastView;
                // Owner, owner property name and initialization are set only when the view for
                // this property differs from the last one handed out.
                if (CheckLastReference(property, item, out lastView))
                {
                    OwnedEditableObjectBase fatherItem = item as OwnedEditableObjectBase;
                    if (fatherItem != null)
                    {
                        fatherItem.SetOwner(this);
                        fatherItem.SetOwnerPropertyName(property.Name);

                        EditableAdapterBase viewEco = fatherItem as EditableAdapterBase;
                        if (viewEco != null)
                        {
                            NeedSetDefaultValues(viewEco);
                            NeedLaunchInitialization(viewEco);
                        }
                        else
                        {
                            IListViewBaseInternal listViewEco = fatherItem as IListViewBaseInternal;
                            if (listViewEco != null)
                            {
                                listViewEco.OnCreated();
                            }
                        }

                        // A change is raised only when a previous view existed, so the first read
                        // of a property does not fire a notification.
                        if (lastView != null && !IsCancelingEdit)
                        {
                            RaisePropertyChanged(property.Name);
                        }
                    }
                }
            }
            else
            {
                item = realItem;
            }
            return item;
        }

        /// <summary>
        /// Retourne un booléen représentant si l'objet doit passer par une <see cref="EditableAdapterBase{TEntity}"/> ou être utilisé tel quel.
        /// </summary>
        protected virtual bool IsBuildView(PropertyInfo propertyInfo, object realItem)
        {
            // Pour info ce n'est pas pour autant qu'un objet en lecture seule qui est déjà dans la factory va repasser par cette méthode
            // En effet la valeur est directement récupéré via les dictionnaires d'objet à l'écoute de la factory
            Type typeInfo = propertyInfo.PropertyType;

            if (typeInfo.IsClass)
            {
                // A property declared as object is judged by the runtime type of its value.
                if (realItem != null && typeInfo == typeof(object))
                {
                    typeInfo = realItem.GetType();
                }
                return TypeHelper.IsRealClass(typeInfo);
            }
            else
            {
                // A value type is wrapped only when it is a generic list.
                return !typeInfo.IsPrimitive && TypeHelper.IsListGeneric(typeInfo);
            }
        }

        internal void NeedSetDefaultValues(EditableAdapterBase view)
        {
            if (!view._isDefaultValuesIndicated)
            {
                // Defaults come only from an owner that provides them, and only for a child that
                // has not received them yet.
                IContainerDefaultValuesObject containerDefaultValuesObject = this as IContainerDefaultValuesObject;
                if (containerDefaultValuesObject != null)
                {
                    containerDefaultValuesObject.ViewChanged(view);
                }
            }
        }

        internal bool IsInitializionLaunched
        {
            get { return _isInitializionLaunched; }
        }

        internal static void NeedLaunchInitialization(EditableAdapterBase editableObject)
        {
            if (!editableObject.IsInitializionLaunched)
            {
                editableObject.LaunchInitialisation();
            }
        }

        internal override void InitializeOwnedEditableObject(OwnedEditableObjectBase ownedEditableObject)
        {
            base.InitializeOwnedEditableObject(ownedEditableObject);
            NeedLaunchInitialization((EditableAdapterBase)ownedEditableObject);
        }

        /// <summary>
        /// Non implémenté état de tout comportement.
        /// </summary>
        protected virtual void LaunchInitialisation()
        {
            // Initialization runs once per view; callers check the flag first, and a direct second
            // call throws.
            if (_isInitializionLaunched)
            {
                throw new NotSupportedException("The initialization has already been launched.");
            }
            _isInitializionLaunched = true;
        }

        private bool CheckLastReference(PropertyInfo property, object view, out object lastView)
        {
            if (_lastReferences.TryGetValue(property, out lastView))
            {
                // A different view replaces the last one, and the old view is detached from its
                // owner.
                if (!object.Equals(view, lastView))
                {
                    OwnedBindableObjectBase lastViewEco = lastView as OwnedBindableObjectBase;
                    if (lastViewEco != null)
                    {
                        lastViewEco.SetOwner(null);
                    }
                    _lastReferences[property] = view;
                    return true;
                }
            }
            else
            {
                _lastReferences.Add(property, view);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Méthode permetant à la factory de transformer un Model en View.
        /// </summary>
        /// <remarks>
        /// Cette méthode peut être surchargée afin d'utiliser une factory autre ou bien de ne pas l'utiliser.
        /// Cette méthode est aussi là pour continuer la recherche de la View dans une autre factory.
        /// </remarks>
        protected virtual object GetViewInternal(object realItem)
        {
            if (AdapterFactory == null)
            {
                throw new NullReferenceException("La factory n'est pas définie : Vous ne devez pas accéder à des propriétés de type référence (collection ou relation 1<>1) sur une instance de View tant que cette dernière n'est pas associée directement ou indirectement à un module. Autrement dit, il est probable que vous ayez créée une View, et que vous l'ayez modifiée sans préalablement l'avoir ajoutée à une ListView<>");
            }
            return AdapterFactory.GetAdapter(realItem, this);
        }

        object IEditableAdapter.ReadProperty(PropertyInfo property)
        {
            return ReadProperty(property);
        }

        /// <summary>
        /// Méthode de lecture du champs de la View.
        /// </summary>
        protected internal object ReadProperty(PropertyInfo property)
        {
            object returnedValue = null;

            // Si la propriété ne peut pas être lue il n'y a pas de valeur à renvoyer.
            if (property.CanRead)
            {
                // A buffered edit wins over the entity value, including a buffered null.
                if (_changedProperties.ContainsKey(property))
                {
                    returnedValue = _changedProperties[property];
                }
                else
                {
                    // Si la propriété n'a pas encore été modifiée le comportement normal est re récupérer la valeur dans le modèle.
                    returnedValue = GetView(property, GetEntityValue(Entity, property));
                }
            }

            // Si la valeur est un élément convertissable en View.
            IObjectWithAdapter valueAsViewModel = returnedValue as IObjectWithAdapter;
            if (valueAsViewModel != null)
            {
                returnedValue = valueAsViewModel.GetAdapter();
            }

            return returnedValue;
        }

        internal virtual object GetEntityValue(object entity, PropertyInfo propertyInfo)
        {
            return this._metaData.GetPropertyDescriptor(propertyInfo).GetValue(entity);
        }

        internal virtual void SetEntityValue(object entity, PropertyInfo propertyInfo, object value)
        {
            this._metaData.GetPropertyDescriptor(propertyInfo).SetValue(entity, value);
        }

        void IEditableAdapter.WriteProperty(PropertyInfo property, object value)
        {
            WriteProperty(property, value);
        }

        /// <summary>
        /// Méthode permettant l'écriture d'un champ sur le View.
        /// </summary>
        protected internal void WriteProperty(PropertyInfo property, object value)
        {
            if (property.CanWrite)// Si la propriété ne peut pas être écrite il n'y a pas de valeur à renvoyer.
            {
                // The comparison is against the entity, not the buffer, so writing back the
                // original value removes the entry instead of storing it.
                if (BeforePropertyChanged(property.GetValue(this.Entity, null), value))
                {
                    if (!this._changedProperties.ContainsKey(property))
                        this._changedProperties.Add(property, value);
                    else
                        this._changedProperties[property] = value;

                    InvalidUpdatingEntity();

                    // Creating moves to no change first, so the change to with changes is seen as
                    // a normal transition.
                    if (EditState == EditState.Creating)
                    {
                        SetEditState(EditState.NoChange);
                    }
                    SetEditState(EditState.WithChanges);

                    RaiseAllDependOnProperties(property);
                }
                else if (_changedProperties.ContainsKey(property))
                {
                    _changedProperties.Remove(property);
                    InvalidUpdatingEntity();

                    if (EditState == EditState.Creating)
                    {
                        SetEditState(EditState.NoChange);
                    }
                    SetEditState(EditState.WithChanges);

                    RaiseAllDependOnProperties(property);
                }
            }
        }

        internal static bool BeforePropertyChanged(object currentValue, object value)
        {
            // Two nulls count as equal; otherwise the current value's own Equals decides, e.g. 3
            // and 3 give false, null and 3 give true.
            return (currentValue == null && value != null) || (currentValue != null && !currentValue.Equals(value));
        }

        /// <summary>
        /// Méthode permettant l'écriture d'un champ sur le View via le nom de la propriété plutôt que via un PropertyInfo.
        /// </summary>
        protected virtual void WriteProperty(string propertyName)
        {
            // Only names outside the wrapped properties mark the view as changed here; wrapped
            // names are changed through the buffered write path.
            if (!_metaData.WrappedProperties.ContainsKey(propertyName))
            {
                if (EditState == EditState.Creating)
                {
                    SetEditState(EditState.NoChange);
                }
                SetEditState(EditState.WithChanges);
            }
        }

        private void RaiseAllDependOnProperties(PropertyInfo property)
        {
            try
            {
                _counterWriteProperty++;
                if (!_allRaiseProperties.ContainsKey(property.Name))
                {
                    _allRaiseProperties.Add(property.Name, property.Name);
                }
                RaisePropertyChanged(property.Name);
                if (_counterWriteProperty == 1)
                {
                    List<string> names = new List<string>(_allRaiseProperties.Keys);
                    for (int i = 0; i < names.Count; i++)
                    {
                        RaiseDependOnProperties(this, this, names[i]);
                        foreach (var key in _allRaiseProperties.Keys)
                        {
                            if (!names.Contains(key))
                            {
                                names.Add(key);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (_counterWriteProperty == 1)
                {
                    _allRaiseProperties.Clear();
                }
                _counterWriteProperty--;
            }
        }

        private bool CanRaiseDependOn
        {
            get { return !this.InRefreshing && !this._isRaisePropertiesChanged && !IsCancelingEdit; }
        }

        /// <inheritdoc />
        protected override void RaiseDependOn(string propertyName)
        {
            base.RaiseDependOn(propertyName);
            // Names already pending in the current write chain are skipped, because the outermost
            // write raises their dependencies.
            if (!_allRaiseProperties.ContainsKey(propertyName))
            {
                PropertyInfo pInfo = _metaData.GetPropertyInfoByName(propertyName);

                if (_metaData.AllKnownPropertiesWithNotifyDependOnProperty.Contains(pInfo))
                {
                    RaiseDependOnProperties(this, this, propertyName);
                }
            }
        }

        internal sealed override void RaiseDependOnProperties(object sender, object child, string propertyName)
        {
            string parentPropertyName = propertyName;

            if (CanRaiseDependOn && !_metaData.IsEmptyAllPropertiesDependOn())
            {
                // Walks from the full path toward its root, e.g. "A.B.C" checks "A.B.C", then
                // "A.B", then "A", giving three passes.
                int numberOfIterations = propertyName.Split(new char[] { '.' }).Length - 1;

                for (int i = numberOfIterations; i >= 0; --i)
                {
                    if (_metaData.VerifyDependOn(parentPropertyName))
                    {
                        TraceData.RaisePropertiesInDependOn_Begin(this, parentPropertyName);
                        try
                        {
                            // Each pass starts a fresh set, so a dependent property is raised at
                            // most once per pass.
                            RaisePropertyChangedDependOn(_metaData.AllPropertiesDependOn(parentPropertyName), new HashSet<PropertyInfo>());
                        }
                        finally
                        {
                            TraceData.RaisePropertiesInDependOn_End(this, parentPropertyName);
                        }
                    }

                    int indexOfPoint = parentPropertyName.LastIndexOf('.');
                    if (indexOfPoint != -1)
                    {
                        parentPropertyName = parentPropertyName.Substring(0, indexOfPoint);
                    }
                }
            }

            // The notification is always passed to the base, even when it was suppressed here.
            base.RaiseDependOnProperties(sender, child, propertyName);
        }

        private void RaisePropertyChangedDependOn(HashSet<PropertyInfo> properties, HashSet<PropertyInfo> alreadyRaise)
        {
            foreach (var propertyInfo in properties)
            {
                if (!alreadyRaise.Contains(propertyInfo))
                {
                    TraceData.RaiseDependOn_Begin(this, propertyInfo.Name);
                    try
                    {
                        alreadyRaise.Add(propertyInfo);
                        RefreshProperty(propertyInfo);
                    }
                    finally
                    {
                        TraceData.RaiseDependOn_End(this, propertyInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Rafraichit les éventuelles associations d'une propriété par rapport au contenu de l'entité.
        /// </summary>
        /// <example>
        /// - Utilisé quand une entité retourne un nouvelle valeur pour une propriété stockant une liste.
        /// </example>
        /// <param name="propertyInfo">La propriété concernée.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void RefreshProperty(PropertyInfo propertyInfo)
        {
            RaisePropertyChanged(propertyInfo.Name);
        }

        private PropertyInfo GetPropertyInfo(string propertyName)
        {
            PropertyInfo oEcoProperty = _metaData.GetWrappedProperty(propertyName);
            if (oEcoProperty == null)
            {
                throw new PropertyInfoException(string.Format(CultureInfo.CurrentCulture, "{0}.ReadUncommitted was called for property '{1}' which could not be found on the object '{2}'", GetType().Name, propertyName, Entity));
            }
            return oEcoProperty;
        }

        internal bool IsPropertyChanged(string propertyName)
        {
            return _changedProperties.ContainsKey(GetPropertyInfo(propertyName));
        }

        internal OwnedEditableObjectBase TryGetView(string propertyName)
        {
            IEditableAdapterBase result = null;
            PropertyInfo property = GetPropertyInfo(propertyName);
            object realItem = GetEntityValue(Entity, property);

            if (realItem != null)
            {
                AdapterFactory.TryGetAdapter(realItem, out result);
            }

            return result as OwnedEditableObjectBase;
        }

        /// <summary>
        /// Récupère la valeur d'une propriété. Utilisée pour les propriétés qui ne sont pas de type réfences (collection ou relation 1<>1).
        /// </summary>
        protected object ReadUncommitted(string propertyName)
        {
            return ((IEditableAdapter)this).ReadProperty(GetPropertyInfo(propertyName));
        }

        /// <summary>
        /// Ecrit une valeur. Utilisée pour les propriétés qui ne sont pas de type réfences (collection ou relation 1<>1).
        /// </summary>
        protected void WriteUncommitted(string propertyName, object value)
        {
            ((IEditableAdapter)this).WriteProperty(GetPropertyInfo(propertyName), value);
        }

        /// <summary>
        /// Modifie la valeur de l'entité sous-jacente. Permet aussi d'autres manipulations liées aux backups et aux notifications de modifications.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void WritePropertyEntity(string propertyName, object value)
        {
            PropertyInfo property = GetPropertyInfo(propertyName);
            object oldValue = GetEntityValue(Entity, property);
            if (!object.Equals(oldValue, value))
            {
                // A backup is taken before the entity changes when the topmost parent edits with
                // progressive backups, so the change can be undone.
                if (this.ParentHighestBackupType == BackupType.Progressive && ParentHighest.IsEditing)
                {
                    CreateBackup();
                }

                // A replaced child that has a view cancels its edits and is detached before the
                // new value is set.
                if (oldValue != null && IsBuildView(property, oldValue))
                {
                    IEditableAdapterBase oldOEco;
                    if (AdapterFactory.TryGetAdapter(oldValue, out oldOEco))
                    {
                        OwnedEditableObjectBase oldFatherItem = oldOEco as OwnedEditableObjectBase;
                        oldFatherItem.CancelEdit();
                        oldFatherItem.ResetOwner();
                    }
                }

                SetEntityValue(Entity, property, value);
                InvalidUpdatingEntity();
                RaisePropertyChanged(propertyName);
                // Reading the property creates or fetches the view for the new value, which then
                // raises its owner dependencies.
                EditableAdapterBase childCreated = ReadProperty(property) as EditableAdapterBase;
                if (childCreated != null)
                {
                    childCreated.RaisePropertiesForOwnerDependOn();
                }
            }
        }

        object IBusinessResultEntitySource.GetEntity()
        {
            return Entity;
        }

        bool IBusinessResultEntitySource.IsRootNode
        {
            // Only a detached view that is neither adding nor added counts as a root node.
            get { return Owner == null && UpdatesPendingState != UpdatesPendingState.Added && UpdatesPendingState != UpdatesPendingState.Adding; }
        }
    }
}
