/*
 * Base class for objects in an owner/child tree that supports edit sessions (begin, end, cancel),
 * backups, validation, and read-only and deferred-refresh states that children inherit from their
 * owners. EditState moves through a checked state machine. Starting an edit, or gaining changes,
 * travels up to the owners, while commit, cancel, validation, refresh and clearing walk down
 * through GetChildren. Backups are mementos built per object, either as an object clone or as a
 * progressive memento, depending on the backup type of the top ancestor. Only the object that
 * started a cancel restores them. A static map keyed by tree root, and several per-object flags,
 * coordinate the nested and re-entrant calls these walks make.
 */
namespace Lanlavik.Data
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using Lanlavik.Data.Backup;
    using Lanlavik.Data.Internal;
    using Lanlavik.Data.MetaData;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Lanlavik.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Implémente les comportements objets du type "possédant" par héritage.
    /// </summary>
    public abstract class OwnedEditableObjectBase : OwnedBindableObjectBase<OwnedEditableObjectBase>, IValidatableObject, IOwnedEditableObjectBaseInternal, IEditableObjectInternal, IMementoHost
    {
        #region Events

        /// <summary>
        /// Static, so one subscriber list serves every instance of every subclass. It is created
        /// lazily on the first add with the FirstSink routing strategy; remove never creates it.
        /// </summary>
        private static WeakEvent<ObjectToSaveEventArgs> _requestObjectToSave;
        public static event EventHandler<ObjectToSaveEventArgs> RequestObjectToSave
        {
            add
            {
                if (_requestObjectToSave == null)
                    _requestObjectToSave = new WeakEvent<ObjectToSaveEventArgs>(RoutingStrategy.FirstSink);
                WeakEventHelper.Add<WeakEvent<ObjectToSaveEventArgs>, ObjectToSaveEventArgs>(ref _requestObjectToSave, value);
            }
            remove
            {
                WeakEventHelper.Remove<WeakEvent<ObjectToSaveEventArgs>, ObjectToSaveEventArgs>(ref _requestObjectToSave, value);
            }
        }

        /// <summary>
        /// Cette méthode provoque l'événement RequestObjectToSave.
        /// </summary>
        private void OnRequestObjectToSave(ref object objectToSave)
        {
            // With no subscribers the object passes through unchanged. Otherwise a handler may
            // swap it through args.ObjectToSave, and the result is written back through the ref
            // parameter, so CreateMemento snapshots whatever the handler chose, including null.
            if (_requestObjectToSave != null)
            {
                ObjectToSaveEventArgs args = new ObjectToSaveEventArgs(objectToSave);
                _requestObjectToSave.Invoke(this, args);
                objectToSave = args.ObjectToSave;
            }
        }

        #endregion

        /// <summary>
        /// Always the base class itself, never the runtime subclass, so IsPropertyHostedByFramework
        /// compares against this class's own hierarchy.
        /// </summary>
        private readonly Type _thisType = typeof(OwnedEditableObjectBase);

        #region Constructor

        protected OwnedEditableObjectBase()
        {
        }

        #endregion

        #region Abstract members

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal abstract void ApplyBufferOn(object instance, bool isCopyChildren);

        internal abstract void SetValuesInternal(object entity, bool isDeepCopy);

        /// <summary>
        /// Receives null whenever the child memento passed to CreateMemento is not a
        /// ProgressiveMemento.
        /// </summary>
        internal abstract ProgressiveMemento CreateProgressiveMementoInternal(ProgressiveMemento childMemento);

        /// <summary>
        /// A null result, after RequestObjectToSave handlers have had their say, makes
        /// CreateMemento hand the backup to the owner instead.
        /// </summary>
        internal abstract object GetObjectToSave();

        #endregion

        #region BeginEdit + BeginEditInternal

        /// <summary>
        /// Re-entry guard: a nested BeginEdit or BeginEditNew on this object, made while its own
        /// BeginEditWithState is running, returns without doing anything.
        /// </summary>
        private bool _inBeginEdit;

        internal bool InBeginEdit
        {
            get { return _inBeginEdit; }
        }

        /// <summary>
        /// Commence l'opération de modification de l'objet.
        /// </summary>
        public virtual void BeginEdit()
        {
            BeginEditWithState(EditState.NoChange);
        }

        private void BeginEditWithState(EditState state)
        {
            // Runs only from Browse or Creating. NoChange, WithChanges and Validated are already
            // recordable, so the call does nothing in those states. From Creating, BeginEdit moves
            // the object to NoChange, while BeginEditNew leaves the state unchanged.
            if (!IsEditing || !IsRecordable)
            {
                if (_inBeginEdit)
                    return;
                _inBeginEdit = true;
                try
                {
                    // Both checks come before any side effect, so a read-only or deferred object
                    // throws with no backup taken and its state unchanged.
                    if (IsReadOnly)
                        throw new IsReadOnlyException("Changing impossible, the object is ReadOnly.");
                    if (IsDeferredRefresh)
                        throw new InvalidOperationException("BeginEdit not allowed during DeferRefresh");
                    // A new object has nothing to restore, so no backup is taken when entering
                    // Creating. For a normal edit the backup is taken before the state leaves
                    // Browse.
                    if (state != EditState.Creating) CreateBackup();
                    // Owners are put into editing before this object's state changes. A later
                    // WithChanges on this object depends on that, because SetEditState forwards
                    // WithChanges to the owner, and an owner still in Browse would throw.
                    BeginEditInternal(state);
                    SetEditState(state);
                }
                finally
                {
                    _inBeginEdit = false;
                }
            }
        }

        internal virtual void BeginEditNew()
        {
            BeginEditWithState(EditState.Creating);
        }

        /// <summary>
        /// Ajoute à la liste des modifications l'objet en cours d'édition.
        /// </summary>
        /// <param name="triggerObject">Objet déclencheur</param>
        protected virtual void BeginEdit(OwnedEditableObjectBase triggerObject)
        {
            // The trigger is ignored here. The base simply starts this object's own edit, which
            // starts its owner in turn, so a child's BeginEdit climbs the whole owner chain.
            BeginEdit();
        }

        /// <summary>
        /// Ajoute à la liste des modifications l'objet en cours de création.
        /// </summary>
        /// <param name="triggerObject">Objet déclencheur</param>
        [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
        protected virtual void BeginEditNew(OwnedEditableObjectBase triggerObject)
        {
            // Same as BeginEdit(triggerObject) but through the Creating path, so an owner in
            // Browse that receives a new child enters Creating itself.
            BeginEditNew();
        }

        protected virtual void BeginEditInternal(EditState state)
        {
            // Only the direct owner is notified; that owner's own BeginEditInternal repeats this,
            // so the request reaches the root. Overrides that skip the base call keep owners out
            // of the edit.
            if (Owner != null)
            {
                if (state == EditState.Creating)
                    Owner.BeginEditNew(this);
                else
                    Owner.BeginEdit(this);
            }
        }
        #endregion

        #region CancelEdit, ClearCancelType et InitializeFromCancelEdit

        /// <summary>
        /// Recomputed on every read by walking owners to the top. An object without an owner is its
        /// own root, so unlike ParentHighest this is never null, and it is not cached.
        /// </summary>
        private OwnedEditableObjectBase Root
        {
            get
            {
                var root = this;
                if (this.Owner != null)
                {
                    var parent = this.Owner;
                    while (parent.Owner != null)
                        parent = parent.Owner;
                    root = parent;
                }
                return root;
            }
        }

        /// <summary>
        /// Static map from a tree's root to the object on which CancelEdit was first called in that
        /// tree. Children cancelled from inside that call find the root already registered, so only
        /// the first caller restores and resets. Shared by all instances of every subclass.
        /// </summary>
        private static readonly Dictionary<OwnedEditableObjectBase, OwnedEditableObjectBase> _cancelEditObjects = new Dictionary<OwnedEditableObjectBase, OwnedEditableObjectBase>();
        private bool _isCancelingEdit;

        [MetaData.NotifyPropertyChangedOptions(false)]
        public bool IsCancelingEdit
        {
            get
            {
                // True while this object or any ancestor is inside CancelEdit. A descendant
                // therefore sees the cancel even before its own CancelEdit has run.
                if (!_isCancelingEdit && Owner != null)
                    return Owner.IsCancelingEdit;
                else
                    return _isCancelingEdit;
            }
        }

        internal bool IsCancelEditObject
        {
            get
            {
                OwnedEditableObjectBase cancelEditObject;
                // When no cancel is running in this tree, the lookup leaves cancelEditObject null.
                _cancelEditObjects.TryGetValue(Root, out cancelEditObject);
                return this.Equals(cancelEditObject);
            }
        }

        [MetaData.NotifyPropertyChangedOptions(false)]
        protected internal bool IsCancelingFromEndEdit
        {
            get
            {
                // Inherited from any ancestor the same way as IsCancelingEdit. RestoreBackup reads
                // it to drop the memento without restoring values.
                if (!_isCancelingFromEndEdit && Owner != null)
                    return Owner.IsCancelingFromEndEdit;
                else
                    return _isCancelingFromEndEdit;
            }
        }

        private bool _isCancelingFromEndEdit;
        internal void CancelEditFromEndEdit()
        {
            // Set around CancelEdit for the path EndEdit takes when the object is not modifying.
            // Values are left as they are, and only state and backups are reset.
            _isCancelingFromEndEdit = true;
            try
            {
                CancelEdit();
            }
            finally
            {
                _isCancelingFromEndEdit = false;
            }
        }

        public void CancelEdit()
        {
            // Calls on an object that is not editing, and re-entrant calls on an object already
            // cancelling, do nothing.
            if (IsEditing && !_isCancelingEdit)
            {
                _isCancelingEdit = true;
                var root = Root;
                // Only the first CancelEdit in a tree registers. Children cancelled from
                // CancelEditInternal share the same root and find it taken.
                if (!_cancelEditObjects.ContainsKey(root))
                    _cancelEditObjects.Add(root, this);
                try
                {
                    // The owner hooks wrap the recursive cancel of this subtree.
                    // CancelEditInternal calls CancelEdit on each child, and each child skips the
                    // restore block below because it is not the registered object.
                    if (Owner != null)
                        Owner.CancelEditIsExecutingOn(this);
                    CancelEditInternal();
                    if (Owner != null)
                        Owner.CancelEditIsExecutedOn(this);
                    // Only the initiating object restores and resets. ClearCancelEdit and
                    // InitializeFromCancelEdit recurse through children, and RestoreBackup clears
                    // backups of the whole subtree. Example: cancelling a parent with two editing
                    // children makes three CancelEdit calls but runs this block once.
                    if (Equals(_cancelEditObjects[root]))
                    {
                        RestoreBackup();
                        ClearCancelEdit(); // On fait cet appel uniquement ici.
                        InitializeFromCancelEdit(); // On fait cet appel uniquement ici.
                        // Runs ForceRaiseAllPropertyChangedOperationWaiting on every object of the
                        // subtree, deepest first, after states and backups are reset.
                        ForceRaiseCurrentWaitingPropertiesChanged(this);
                    }
                }
                finally
                {
                    // Runs even when a step throws. The flag and the root entry are released, so a
                    // later cancel in the same tree can register again.
                    _isCancelingEdit = false;
                    if (Equals(_cancelEditObjects[root]))
                        _cancelEditObjects.Remove(root);
                }
            }
        }

        /// <summary>
        /// Exécute une action avant l'invocation de CancelEditInternal().
        /// </summary>
        protected virtual void CancelEditIsExecutingOn(OwnedEditableObjectBase children)
        {
        }

        /// <summary>
        /// Exécute une action après l'invocation de CancelEditInternal().
        /// </summary>
        protected virtual void CancelEditIsExecutedOn(OwnedEditableObjectBase children)
        {
        }

        protected virtual void CancelEditInternal()
        {
            // Null children are skipped. A child that is not editing returns from CancelEdit at
            // once.
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                    children.CancelEdit();
            }
        }

        /// <remarks>
        /// Cette méthode va appeler la méthode ClearCancelEditInternal() pour chacun de ces objets fils. 
        /// </remarks>
        private void ClearCancelEdit()
        {
            // Objects that are not editing are skipped. This also stops the recursion at a child
            // already in Browse, so that child's descendants are not visited.
            if (CanClearCancelEdit)
            {
                BeginClearCancelEdit();
                try
                {
                    // Children are cleared before this object, so when ClearCancelEditInternal
                    // sets this object to Browse, its editing children are already in Browse.
                    for (int i = 0; i < ChildrenCount; i++)
                    {
                        var children = GetChildren(i);
                        if (children != null)
                            children.ClearCancelEdit();
                    }
                    ClearCancelEditInternal();
                }
                finally
                {
                    EndClearCancelEdit();
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual bool CanClearCancelEdit
        {
            get { return IsEditing; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void BeginClearCancelEdit()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void EndClearCancelEdit()
        {
        }

        /// <summary>
        /// Exécute :
        /// 1) InitializeOwnedEditableObject(this)
        /// 2) l'appel à cette méthode pour chacun des enfants.
        /// </summary>
        protected virtual void InitializeFromCancelEdit()
        {
            // The parent runs before its children, the reverse of ClearCancelEdit. The hook in
            // this class does nothing, so only overrides of InitializeOwnedEditableObject give
            // this pass an effect.
            InitializeOwnedEditableObject(this);
            for (int i = 0; i < ChildrenCount; i++)
            {
                OwnedEditableObjectBase children = GetChildren(i);
                if (children != null)
                    children.InitializeFromCancelEdit();
            }
        }

        internal virtual void InitializeOwnedEditableObject(OwnedEditableObjectBase ownedEditableObject) { }

        private static void ForceRaiseCurrentWaitingPropertiesChanged(OwnedEditableObjectBase bindableObject)
        {
            // Children first, then the object itself, so the whole subtree is handled bottom-up.
            for (int i = 0; i < bindableObject.ChildrenCount; i++)
            {
                var children = bindableObject.GetChildren(i);
                if (children != null)
                    ForceRaiseCurrentWaitingPropertiesChanged(children);
            }
            ForceRaiseAllPropertyChangedOperationWaiting(bindableObject);
        }

        /// <summary>
        /// Met l'état de l'objet en Browse et appelle ClearBackup()
        /// </summary>
        protected virtual void ClearCancelEditInternal()
        {
            // Browse is a legal target from every editing state, so this state change cannot fail
            // on the transition rules. Backups of the subtree are then dropped.
            SetEditState(EditState.Browse);
            ClearBackup();
        }

        #endregion

        #region EndEdit + EndEditInternal
        internal virtual bool CanEndEdit
        {
            // True only in WithChanges or Validated. In NoChange or Creating, EndEdit cancels
            // instead of committing.
            get { return IsRecordable && IsModifying; }
        }

        /// <remarks>
        /// Cette méthode va appeler la méthode EndEditInternal() pour chacun de ces objets fils. Ces opérations ne sont pas réalisées si IsEditing == false ou if (Owner != null) et Owner.IsCancelingEdit == true. 
        /// </remarks>
        public void EndEdit()
        {
            // A child reached while an owner is cancelling does nothing, so a cancel in progress
            // is never turned into a commit.
            if (!IsCancelingEdit)
            {
            if (IsEditing)
            {
                // Example: an object begun but never changed is in NoChange, so CanEndEdit is
                // false. EndEdit falls through to CancelEditFromEndEdit, which returns the state
                // to Browse and discards the backup without restoring values.
                if (CanEndEdit)
                {
                    // Validation uses the current thread's culture and may move the state from
                    // WithChanges to Validated. On failure the exception leaves the object editing
                    // with its backup intact.
                    if (!Validate(Thread.CurrentThread.CurrentCulture))
                        throw new ValidationViewException();
                    try
                    {
                        // The owner is asked to back itself up before the children commit. With
                        // ObjectClone backups this has no effect once the owner already holds a
                        // snapshot for the current edit.
                        if (Owner != null)
                            Owner.EndEditIsExecutingOn();
                        EndEditInternal();
                    }
                    finally
                    {
                        // The warning message exposed through IValidatableObject is cleared
                        // whether or not committing the children throws.
                        _endEditWarningMessage = null;
                    }
                    // State and backup are reset only after the children commit. An exception from
                    // a child leaves this object editing.
                    SetEditState(EditState.Browse);
                    ClearBackup();
                    if (Owner != null)
                        Owner.EndEditIsExecutedOn(this);
                }
                else
                    CancelEditFromEndEdit();
            }
            }
        }

        internal bool MustCancel
        {
            // True in NoChange or Creating, the editing states with nothing to commit. These are
            // the same cases in which EndEdit cancels.
            get { return IsEditing && !IsModifying; }
        }

        /// <summary>        
        /// Appelle EndEdit() pour chacun des ses enfants.
        /// </summary>
        protected virtual void EndEditInternal()
        {
            // Each child validates and commits itself. A child that throws ends the loop, and the
            // children after it are not committed.
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                    children.EndEdit();
            }
        }

        /// <summary>
        /// Exécute une action après l'invocation l'appel de EndEditExternal().
        /// </summary>
        protected virtual void EndEditIsExecutedOn(OwnedEditableObjectBase children)
        {
        }

        /// <summary>
        /// Exécute une action avant l'invocation l'appel de EndEditExternal().
        /// </summary>
        private void EndEditIsExecutingOn()
        {
            // Runs on the owner before its child commits.
            CreateBackup();
        }
        #endregion

        #region IsPropertyHostedByFramework

        /// <summary>
        /// Retourne true si le membre demande fait partie de la classe ou des ses parents directs.
        /// </summary>
        internal virtual bool IsPropertyHostedByFramework(PropertyDescriptor propertyDescriptor)
        {
            // True when the property is declared on this class or a base type of it, i.e. framework
            // properties rather than those of derived business types.
            return _thisType == propertyDescriptor.ComponentType || _thisType.IsSubclassOf(propertyDescriptor.ComponentType);
        }
        #endregion

        #region DisableCanInvokeEvents + WhoDisableCanInvokeEvents

        /// <summary>
        /// Nesting counter. Each DisableCanInvokeEvents is meant to be matched by one
        /// EnableCanInvokeEvents.
        /// </summary>
        private int _disabelInvokeEvents;

        [MetaData.NotifyPropertyChangedOptions(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool CanInvokeEvents
        {
            get
            {
                // Events are allowed only when this counter and every ancestor's counter are zero,
                // so disabling on a parent silences the whole subtree.
                var result = _disabelInvokeEvents == 0;
                if (result && Owner != null)
                    return Owner.CanInvokeEvents;
                return result;
            }
        }

        internal void DisableCanInvokeEvents()
        {
            _disabelInvokeEvents++;
        }

        internal void EnableCanInvokeEvents()
        {
            _disabelInvokeEvents--;
        }
        #endregion

        #region Backup
        /// <summary>
        /// Set by CreateMemento and cleared by ClearBackup. With ObjectClone backups, it makes
        /// repeated backup requests during one edit keep the first snapshot.
        /// </summary>
        private bool _backupCreated;
        private IMemento _memento;
        /// <summary>
        /// Cache for ParentHighest, cleared when this object's owner changes.
        /// </summary>
        private OwnedEditableObjectBase _parentHighest;
        /// <summary>
        /// Null means no choice on this object, and ParentHighestBackupType then falls back as
        /// described there.
        /// </summary>
        private BackupType? _backupTypeInternal;

        private IMemento Memento
        {
            get { return _memento; }
            set { _memento = value; }
        }

        /// <summary>
        /// Exposes the same field through IMementoHost, so code working through that interface sets
        /// the memento that RestoreBackup later restores or drops.
        /// </summary>
        IMemento IMementoHost.Memento
        {
            get { return Memento; }
            set { Memento = value; }
        }

        internal virtual IMemento CreateMemento(IMemento childMemento)
        {
            IMemento memento = null;
            // The backup type comes from the top ancestor, so all objects in a tree use the same
            // kind. Any type other than ObjectClone builds a progressive memento through the
            // subclass. The child memento is passed on only when it is a ProgressiveMemento;
            // otherwise null is passed.
            if (ParentHighestBackupType == BackupType.ObjectClone)
            {
                // With ObjectClone, only the first call of an edit builds a snapshot. Later calls
                // return null until ClearBackup resets the flag.
                if (!_backupCreated)
                {
                    object objectToSave = GetObjectToSave();
                    OnRequestObjectToSave(ref objectToSave);
                    if (objectToSave != null)
                    {
                        // When the child memento is a clone manager, its GraphClone reference is
                        // passed along with this object's snapshot.
                        var objectBackupManager = childMemento as ObjectBackupManager;
                        if (objectBackupManager == null)
                            memento = new ObjectBackupManager(objectToSave);
                        else
                            memento = new ObjectBackupManager(objectToSave, objectBackupManager.GraphClone.ToGraphReference());
                    }
                    else
                    {
                        // There is nothing to snapshot here, so the owner is asked to back itself
                        // up instead, and this call returns null.
                        if (Owner != null)
                            Owner.CreateBackup();
                    }
                }
            }
            else
                memento = CreateProgressiveMementoInternal(childMemento as ProgressiveMemento);
            // The flag is set on every path, including the progressive one and the one where no
            // snapshot was taken.
            _backupCreated = true;
            return memento;
        }

        internal OwnedEditableObjectBase ParentHighest
        {
            get
            {
                // Null for a tree's root itself. Otherwise it is the topmost owner, found once and
                // cached until AfterSetOwner clears it. Example: when A owns B and B owns C, both
                // B and C report A, and A reports null.
                if (_parentHighest == null && this.Owner != null)
                {
                    OwnedEditableObjectBase parent = this.Owner;
                    while (parent.Owner != null)
                        parent = parent.Owner;
                    _parentHighest = parent;
                }
                return _parentHighest;
            }
        }

        internal override void AfterSetOwner()
        {
            base.AfterSetOwner();
            // A new owner can mean a new top ancestor, so the cached value is dropped and
            // recomputed on the next read.
            _parentHighest = null;
        }

        IMemento IMementoHost.CreateMemento(IMemento childMemento)
        {
            return CreateMemento(childMemento);
        }
        
        internal void CreateBackup()
        {
            EntityBackupManager.CreateMemento(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal BackupType? BackupTypeInternal
        {
            get
            {
                return _backupTypeInternal;
            }
            set
            {
                // Setting the current value again is always accepted. A real change is refused
                // while this object or its top ancestor is editing. Because && binds tighter than
                // ||, the ancestor is tested only when it exists.
                if (_backupTypeInternal != value)
                {
                    if (IsEditing || ParentHighest != null && ParentHighest.IsEditing)
                        throw new NotSupportedException("The type of backup can not be changed during editing.");
                    _backupTypeInternal = value;
                }
            }
        }

        internal BackupType ParentHighestBackupType
        {
            get
            {
                // Example: for a child whose root has no type set, the default is returned even if
                // the child set its own. An object's own setting is read only when it has no
                // owner.
                if (ParentHighest != null)
                {
                    if (ParentHighest.BackupTypeInternal.HasValue)
                        return ParentHighest.BackupTypeInternal.Value;
                }
                else if (BackupTypeInternal.HasValue)
                    return BackupTypeInternal.Value;
                return EntityBackupManager.BackupTypeByDefault;
            }
        }

        private void RestoreBackup()
        {
            // EndEdit cancels only when the object is not modifying. In that case the memento is
            // dropped without Restore, and either way the backups of the whole subtree are
            // cleared.
            if (Memento != null)
            {
                if (!IsCancelingFromEndEdit)
                    Memento.Restore();
                ClearBackup();
            }
        }

        private void ClearBackup()
        {
            // Recurses into children first. Once this returns, no descendant keeps a memento or a
            // set _backupCreated flag.
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                    children.ClearBackup();
            }
            Memento = null;
            _backupCreated = false;
        }
        #endregion

        #region IsReadOnly + UpdateVisualIsReadOnlyChildren + IsReadOnlyOwner

        private bool _isReadOnly;
        /// <summary>
        /// Shared by all instances. While an owner walk runs, every IsReadOnly read returns only
        /// the object's own flag, which stops each owner from starting a walk of its own.
        /// </summary>
        private static bool _isReadOnlyGetting;

        [MetaData.NotifyPropertyChangedOptions(false)]
        public virtual bool IsReadOnly
        {
            // An object is read-only if its own flag is set or any owner's own flag is. Example:
            // with A owning B, B owning C, and only A flagged, C's getter checks B and then A, and
            // returns true.
            get { return !_isReadOnly && !_isReadOnlyGetting ? IsReadOnlyOwner(this) : _isReadOnly; }
            set
            {
                if (_isReadOnly != value)
                {
                    // Refused during an edit. After a real change, the new value is announced on
                    // this object and every descendant, since their computed IsReadOnly can change
                    // with it.
                    if (IsEditing)
                        throw new NotSupportedException("Change IsReadOnly on UpdatableObject during an Edit session is not allowed");
                    _isReadOnly = value;
                    UpdateVisualIsReadOnlyChildren();
                }
            }
        }

        private static bool IsReadOnlyOwner(OwnedEditableObjectBase editableObject)
        {
            if (!_isReadOnlyGetting)
            {
                _isReadOnlyGetting = true;
                try
                {
                    for (var owner = editableObject.Owner; owner != null; owner = owner.Owner)
                    {
                        if (owner.IsReadOnly)
                            return true;
                    }
                }
                finally
                {
                    _isReadOnlyGetting = false;
                }
            }
            return false;
        }

        private void UpdateVisualIsReadOnlyChildren()
        {
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                    children.UpdateVisualIsReadOnlyChildren();
            }
            // Children raise before their owner.
            RaisePropertyChanged("IsReadOnly");
        }
        #endregion

        #region Modifications (EditState, IsEditing, IsModifying, IsRecordable, IsValidated + SetEditState)

        /// <summary>
        /// Flags derived from EditState: Browse is not editing; Creating is editing but not
        /// recordable; NoChange is recordable but not modifying; WithChanges and Validated are
        /// modifying.
        /// </summary>
        [MetaData.NotifyPropertyChangedOptions(false)]
        public virtual bool IsModifying
        {
            get { return EditState == EditState.WithChanges || EditState == EditState.Validated; }
        }

        [MetaData.NotifyPropertyChangedOptions(false, true)]
        public bool IsEditing
        {
            get { return EditState != EditState.Browse; }
        }

        [MetaData.NotifyPropertyChangedOptions(false, true)]
        public bool IsRecordable
        {
            get { return IsEditing && EditState != EditState.Creating; }
        }

        [MetaData.NotifyPropertyChangedOptions(false)]
        public bool IsValidated
        {
            get { return EditState == EditState.Validated; }
        }

        private EditState _editState;

        [MetaData.NotifyPropertyChangedOptions(false)]
        public EditState EditState
        {
            get { return _editState; }
        }

        internal void SetEditState(EditState newState)
        {
            // Setting the current state again does nothing and raises no events.
            if (_editState != newState)
            {
                // Allowed moves: Browse to NoChange or Creating; NoChange to anything but
                // Validated, except as handled below; WithChanges to Browse or Validated;
                // Validated to Browse or WithChanges; Creating to NoChange, Browse or WithChanges.
                // Any other move throws before the state changes.
                switch (_editState)
                {
                    case EditState.Browse:
                        if (newState != EditState.NoChange && newState != EditState.Creating)
                            throw new NotSupportedException("From EditState.Browse, you can only change to EditState.NoChange or EditState.NoChangeOnCreate. This error occurs when you change a View object without BeginEdit() call !");
                        break;
                    case EditState.NoChange:
                        if (newState == EditState.Validated)
                        {
                            // NoChange to Validated is let through while this object's
                            // ClearUpdatesPending runs. It is also allowed for an IUpdatableObject
                            // that is adding, which first steps through WithChanges so its owner
                            // is marked as for a normal change.
                            if (_isCleaning)
                                break;
                            var iUpdatableObject = this as IUpdatableObject;
                            if (iUpdatableObject != null && iUpdatableObject.IsAdding && _editState == EditState.NoChange)
                                SetEditState(EditState.WithChanges);
                            else
                                throw new NotSupportedException("From EditState.NoChanges, you can only change to EditState.WithChanges or Browse");
                        }
                        break;
                    case EditState.WithChanges:
                        if (newState != EditState.Browse && newState != EditState.Validated)
                            throw new NotSupportedException("From EditState.WithChanges, you can only change to EditState.Validated or Browse");
                        break;
                    case EditState.Validated:
                        if (newState != EditState.Browse && newState != EditState.WithChanges)
                            throw new NotSupportedException("From EditState.Validated, you can only change to EditState.Browse or WithChanges");
                        break;
                    case EditState.Creating:
                        if (newState != EditState.NoChange && newState != EditState.Browse && newState != EditState.WithChanges)
                            throw new NotSupportedException("From EditState.NochangeOnCreate, you can only change to EditState.NoChange or Browse or WithChanges. This error occurs when you change a View object without BeginEdit() call !");
                        break;
                    default:
                        throw new NotImplementedException("UpdatableObject.SetEditState");
                }
                TraceData.SetEditState(this, _editState, newState);
                // The read-only check runs after the move is judged legal but before anything
                // changes, so a read-only object can still return to Browse.
                if (IsReadOnly && newState != EditState.Browse)
                    throw new IsReadOnlyException();
                // The derived flags are captured first, so each notification below is raised only
                // when its value flips. EditState itself is always raised.
                bool wasEditing = IsEditing;
                bool wasModifying = IsModifying;
                bool wasValidated = IsValidated;
                var oldState = _editState;
                _editState = newState;
                RaisePropertyChanged("EditState");
                if (wasEditing != IsEditing)
                    RaisePropertyChanged("IsEditing");
                if (wasModifying != IsModifying)
                    RaisePropertyChanged("IsModifying");
                if (wasValidated != IsValidated)
                    RaisePropertyChanged("IsValidated");
                // Leaving Creating for NoChange takes an owner that is still Creating along.
                // Gaining changes from NoChange or Validated marks the owner WithChanges, which
                // repeats up the chain. Example: C goes from NoChange to WithChanges, its owner B
                // goes from Validated to WithChanges, and B then marks its own owner.
                if (Owner != null)
                {
                    if (newState == EditState.NoChange)
                    {
                        if (oldState == EditState.Creating && Owner.EditState == EditState.Creating)
                            Owner.SetEditState(EditState.NoChange);
                    }
                    else if (newState == EditState.WithChanges)
                    {
                        if (oldState == EditState.NoChange || oldState == EditState.Validated)
                            Owner.SetEditState(EditState.WithChanges);
                    }
                }
            }
        }
        #endregion

        #region (Is)DeferredRefresh + Refresh

        internal virtual void Refresh()
        {
            // Skipped silently while this object or any ancestor defers refreshes. EnableRefresh
            // calls this again once the last deferral ends.
            if (IsDeferredRefresh)
                return;
            // Refreshing during an edit throws unless a subclass overrides
            // CanRefreshDuringEditing.
            if (!CanRefreshDuringEditing && IsEditing)
                throw new InvalidOperationException("Refresh not allowed during edit");
            Refresh(true);
        }

        internal virtual bool CanRefreshDuringEditing
        {
            get { return false; }
        }

        [MetaData.NotifyPropertyChangedOptions(false)]
        public virtual bool IsDeferredRefresh
        {
            get
            {
                // Deferral is inherited: an object is deferred if its own level or any ancestor's
                // level is above zero.
                var result = _deferLevel > 0;
                if (!result && Owner != null)
                    return Owner.IsDeferredRefresh;
                return result;
            }
        }

        public virtual void DisableRefresh()
        {
            // Deferring is refused during an edit, and BeginEdit is refused while deferred, so the
            // two never overlap on the same object.
            if (IsEditing)
                throw new InvalidOperationException("DeferRefresh not allowed during edit");
            // Calls nest. Each one raises the level and disables property-changed raising once
            // more, and must be matched by EnableRefresh.
            _deferLevel++;
            DisableRaisePropertyChanged();
            DisableRefreshInternal();
        }

        public virtual void EnableRefresh()
        {
            // Only this object's own level is checked, not an ancestor's. The steps of
            // DisableRefresh are then undone in reverse order.
            if (_deferLevel == 0)
                throw new InvalidOperationException("Each call of EnableRefresh() must be preceed by DisableRefresh()");
            EnableRefreshInternal();
            EnableRaisePropertyChanged();
            _deferLevel--;
            // Example: two nested DeferRefresh scopes take the level to 2. Closing the inner scope
            // drops it to 1 without refreshing. Closing the outer scope drops it to 0 and
            // refreshes, unless an owner is still deferring.
            if (!IsDeferredRefresh)
                Refresh();
        }

        internal virtual void DisableRefreshInternal()
        {
            // The base version only relays to children; overrides add their own work.
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                    children.DisableRefreshInternal();
            }
        }

        internal virtual void EnableRefreshInternal()
        {
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                    children.EnableRefreshInternal();
            }
        }

        private int _deferLevel;

        public IDisposable DeferRefresh()
        {
            // Made for a using block: construction starts the deferral and Dispose ends it.
            return new DeferHelper(this);
        }

        private class DeferHelper : IDisposable
        {
            OwnedEditableObjectBase _owner;

            public DeferHelper(OwnedEditableObjectBase owner)
            {
                _owner = owner;
                _owner.DisableRefresh();
            }

            public void Dispose()
            {
                _owner.EnableRefresh();
                _owner = null;
            }
        }
        #endregion

        #region Validation

        /// <summary>
        /// Vérifie les conditions nécessaires à la sauvegarde d’un objet.
        /// </summary>
        /// <param name="cultureInfo">Infos sur la culture en cours</param>
        /// <returns>Retourne une valeur qui indique si les données sont conformes au modèle de données.</returns>
        /// <remarks>
        /// Appelle l’exécution de Validate(cultureInfo) pour chacun des ses enfants. 
        /// </remarks>
        /// <see cref="Validate"/>
        protected virtual bool ValidateInternal(CultureInfo cultureInfo)
        {
            // Every child is validated even after one fails, so each child gets its own Validate
            // call. The result is false if any child fails.
            bool result = true;
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                {
                    var childrenResult = children.Validate(cultureInfo);
                    if (result)
                        result = childrenResult;
                }
            }
            return result;
        }

        /// <summary>
        /// Ajoutez ici des actions pour pouvoir faire du pseudo XOR entre vos popriétés.
        /// </summary>
        protected virtual void BeforeValidate()
        {
        }

        /// <summary>
        /// Réalisez ici les action liés au pseudo XOR (s'il y a). Voir BeforeValidate().
        /// </summary>
        protected virtual void AfterValidate()
        {
        }

        /// <summary>
        /// Vérifie les conditions nécessaires à la sauvegarde d’un objet.
        /// </summary>
        /// <param name="cultureInfo">Infos sur la culture en cours</param>
        /// <returns>Retourne une valeur qui indique si les données sont conformes au modèle de données.</returns>
        public bool Validate(CultureInfo cultureInfo)
        {
            bool result = true;
            // EnableValidation limits the real work to objects in WithChanges that are not
            // cancelling. In any other state the hooks are not called, and the result is whatever
            // the ref value holds, true unless an override changed it.
            if (EnableValidation(ref result))
            {
                BeforeValidate();
                try
                {
                    result = ValidateInternal(cultureInfo);
                    // A successful validation marks a WithChanges object as Validated, so a second
                    // Validate before any further change skips the work.
                    if (result && EditState == EditState.WithChanges)
                        SetEditState(EditState.Validated);
                }
                finally
                {
                    // AfterValidate runs even when validation throws, pairing with BeforeValidate.
                    AfterValidate();
                }
            }
            return result;
        }

        /// <summary>
        /// Force la sortie de la mode Ajout sans faire de vérification et BeginEdit. Cette méthode sert quand les données sont valides et
        /// que BeginEdit() et EndEdit() sont effectué par un autre objet.
        /// Il est obligatoire que l'état de l'objet soit EditState.Creating pour exécuter cette méthode.
        /// </summary>
        public void ForceEndEditOnAdding()
        {
            // From Creating this move is legal and makes the object recordable and modifying, so
            // EndEdit then validates and commits instead of cancelling. From Browse it throws.
            SetEditState(EditState.WithChanges);
            EndEdit();
        }

        void IEditableObjectInternal.BeginEditNew()
        {
            BeginEditNew();
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#")]
        protected virtual bool EnableValidation(ref bool isValidated)
        {
            // True only in WithChanges. Recordable and modifying exclude Browse, Creating and
            // NoChange, and !IsValidated excludes Validated.
            return IsRecordable && !IsValidated && !IsCancelingEdit && IsModifying;
        }
        #endregion

        #region Errors

        [MetaData.NotifyPropertyChangedOptions(false)]
        public string LastErrorPropertyName
        {
            get { return _lastErrorPropertyName; }
        }

        private readonly string _lastErrorPropertyName;

        string IValidatableObject.EndEditWarningMessage
        {
            get { return _endEditWarningMessage; }
        }

        private string _endEditWarningMessage;

        #endregion

        #region ClearUpdatesPending + ClearUpdatesPendingInternal

        /// <summary>
        /// Set only while this object's ClearUpdatesPending runs. SetEditState reads it to allow
        /// NoChange to Validated.
        /// </summary>
        private bool _isCleaning;

        /// <summary>
        /// Efface les actions d'états en cours : modification, insertion.
        /// </summary>
        /// <remarks>
        /// La méthode ClearUpdatesPendingInternal() sera exécuté sur l'objet en cours.
        /// La méthode ClearUpdatesPending() sera exécuté sur tous ses objets fils.
        /// </remarks>
        protected internal void ClearUpdatesPending()
        {
            _isCleaning = true;
            try
            {
                // This object is reset before its children. The children are then visited from the
                // last index to the first, with the count read once before the loop.
                ClearUpdatesPendingInternal();
                var childrenCount = ChildrenCount;
                for (int i = childrenCount - 1; i >= 0; i--)
                {
                    var children = GetChildren(i);
                    if (children != null)
                        children.ClearUpdatesPending();
                }
            }
            finally
            {
                _isCleaning = false;
            }
        }

        /// <summary>
        /// Passe l'état à Browse.
        /// </summary>
        protected virtual void ClearUpdatesPendingInternal()
        {
            SetEditState(EditState.Browse);
        }
        #endregion

        #region RaiseDependOnProperties et AfterRaisePropertyChangedWithPath

        internal virtual void RaiseDependOnProperties(object sender, object child, string propertyName)
        {
            // Builds a dotted path as the name travels up. Example: an object owned through
            // property "Address" reports "City", so its owner gets "Address.City", and if that
            // owner sits under "Customer", the next level gets "Customer.Address.City". Forwarding
            // stops at the first object without an OwnerPropertyName.
            if (Owner != null && OwnerPropertyName != null)
                Owner.RaiseDependOnProperties(sender, this, OwnerPropertyName + "." + propertyName);
        }

        protected override void AfterRaisePropertyChanged(string propertyName)
        {
            // The path chain runs before the base handling, with this object as both sender and
            // child.
            AfterRaisePropertyChangedWithPath(this, this, propertyName);
            base.AfterRaisePropertyChanged(propertyName);
        }

        internal virtual void AfterRaisePropertyChangedWithPath(object sender, object child, string propertyPath)
        {
            // Same path building as RaiseDependOnProperties. Sender stays the object that raised
            // the change, while child becomes the forwarding object at each level.
            if (Owner != null && OwnerPropertyName != null)
                Owner.AfterRaisePropertyChangedWithPath(sender, this, OwnerPropertyName + "." + propertyPath);
        }
        #endregion

        #region RaisePropertiesChanged + RaisePropertiesChangedInternal

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void RaisePropertiesChanged(bool inDepth)
        {
            // With inDepth, descendants raise before this object.
            if (inDepth)
            {
                for (int i = 0; i < ChildrenCount; i++)
                {
                    var children = GetChildren(i);
                    if (children != null)
                        children.RaisePropertiesChanged(true);
                }
            }
            RaisePropertiesChanged();
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void RaisePropertiesChanged()
        {
            // The base raises only IsModifying.
            RaisePropertyChanged("IsModifying");
        }
        #endregion

        #region Refresh + RefreshInternal

        private bool _inRefreshing;

        internal bool InRefreshing
        {
            get { return _inRefreshing; }
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void Refresh(bool inDepth)
        {
            // InRefreshing stays true for this object while its children refresh and while
            // RefreshInternal runs. It is reset in finally, so a throwing refresh does not leave
            // it set.
            _inRefreshing = true;
            try
            {
                if (inDepth)
                {
                    for (int i = 0; i < ChildrenCount; i++)
                    {
                        var children = GetChildren(i);
                        if (children != null)
                            children.Refresh(true);
                    }
                }
                RefreshInternal();
            }
            finally
            {
                _inRefreshing = false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void RefreshInternal()
        {
        }
        #endregion

        #region GetView

        protected virtual bool IsMatchedView(EntityKey entityKey)
        {
            // The base never matches, so GetViewFromEntityKey finds nothing unless a subclass
            // overrides this.
            return false;
        }

        public virtual OwnedEditableObjectBase GetViewFromEntityKey(EntityKey entityKey)
        {
            // Depth-first: this object is tested before its children, and the first match in child
            // order wins.
            if (IsMatchedView(entityKey))
                return this;
            for (int i = 0; i < ChildrenCount; i++)
            {
                var children = GetChildren(i);
                if (children != null)
                {
                    var view = children.GetViewFromEntityKey(entityKey);
                    if (view != null)
                        return view;
                }
            }
            return null;
        }

        public OwnedEditableObjectBase GetView(EntityKey entityKey, bool creatingView)
        {
            // With creatingView, the entity graph is searched instead of the existing views, and
            // adapters are built along the path found. Otherwise only existing views are searched.
            if (creatingView)
            {
                var entityTree = new List<object>();
                // The cast requires this object to implement IEditableAdapterBase. entityTree
                // receives the path from this object's entity down to the match.
                if (GetEntityFromEntityKey(entityKey, ((IEditableAdapterBase)this).Entity, entityTree) != null)
                {
                    OwnedBindableObjectBase parent = this;
                    var editableAdapterBaseInternal = this as IEditableAdapterBaseInternal;
                    // Index 0 of the path is this object's own entity, so adapters are made from
                    // index 1 on, each parented to the one built before it. Example: the path
                    // [order, lines, line] yields an adapter for lines under this object, then one
                    // for line under that. The last adapter is returned, or null if it is not an
                    // OwnedEditableObjectBase.
                    if (editableAdapterBaseInternal != null)
                        for (int i = 1; i < entityTree.Count; i++)
                            parent = editableAdapterBaseInternal.AdapterFactory.GetAdapter(entityTree[i], parent) as OwnedBindableObjectBase;
                    else
                        return null;
                    return parent as OwnedEditableObjectBase;
                }
                return null;
            }
            return GetViewFromEntityKey(entityKey);
        }

        protected virtual object GetEntityFromEntityKey(EntityKey entityKey, object entity, List<object> entityTree)
        {
            // The entity is pushed before testing and popped at the end if nothing beneath it
            // matched. On success, entityTree holds exactly the chain from the start entity to the
            // match.
            entityTree.Add(entity);
            if (entityKey.Match(entity))
                return entity;
            object childEntity;
            // Lists are searched item by item in index order. Any other object is searched through
            // the non-public instance fields that reflection returns for its runtime type.
            var list = entity as System.Collections.IList;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    childEntity = GetEntityFromEntityKey(entityKey, list[i], entityTree);
                    if (childEntity != null)
                        return childEntity;
                }
            }
            else
            {
                var type = entity.GetType();
                var fieldInfos = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (var fieldInfo in fieldInfos)
                {
                    // Fields of value type are skipped, and null references are not followed.
                    if (fieldInfo.FieldType.IsClass)
                    {
                        var childEntityValue = fieldInfo.GetValue(entity);
                        if (childEntityValue != null)
                        {
                            childEntity = GetEntityFromEntityKey(entityKey, childEntityValue, entityTree);
                            if (childEntity != null)
                                return childEntity;
                        }
                    }
                }
            }
            entityTree.RemoveAt(entityTree.Count - 1);
            return null;
        }

        public OwnedEditableObjectBase GetView(EntityKey entityKey)
        {
            // Searches existing views only; no adapter is created.
            return GetView(entityKey, false);
        }
        #endregion
    }
}
