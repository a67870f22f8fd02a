using System;
using System.Data;
using System.ComponentModel;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.MetaData;
using Lanlavik;

namespace Lanlavik.Data
{
    /// <summary>	
    /// Classe de base des objets de données mettant en oeuvre la gestion des changements
    /// </summary>
    /// <remarks>
    /// <para>À partir de cette classe, les objets métier mettront en oeuvre la gestion des changements et s'insèreront dans la gestion des reprises.</para>
    /// <para>Du fait que cette classe met en oeuvre la gestion des changements, elle intègre aussi la gestion de l'édition (<see cref="System.ComponentModel.IEditableObject"/>) et la gestion des interfaces utilisateurs avec notifications (<see cref="INotifyPropertyChanged"/>).</para>
    /// <para>De manière générale, les classes dérivant de <see cref="UpdatableObjectBase"/> sont les classes non "Lightweight" (objets métier) tels qu'ils sont décrits dans les meilleures pratiques du framework IW.</para>
    /// </remarks>
    public abstract class UpdatableObjectBase
        : OwnedEditableObjectBase, IUpdatableObjectInternal, IUpdatableObject
    {
        #region Fields
        private bool _inTransformToAddingObject = false;
        private bool _inTransformToDeletedObject = false;
        private UpdatesPendingState _updatesPendingState;
        private bool _isDelettedInternal = false;
        private bool _inTransformDeletedToUnmodifiedObject = false;
        #endregion // Fields

        #region Entity
        /// <summary>
        /// Entité mise à jour représentée par l'objet
        /// </summary>
        public abstract object UpdatedEntity { get; }

        /// <summary>
        /// Clé de l'entité représentée par l'objet
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public abstract object KeyOfEntity { get; }
        #endregion // Entity

        #region SetUpdatesPendingState

        /// <summary>
        /// Single entry point for every state change. It enforces the allowed transitions, then
        /// raises change notifications only for the flags that actually changed.
        /// </summary>
        private void SetUpdatesPendingState(UpdatesPendingState newState)
        {
            if (_updatesPendingState != newState)
            {
                switch (_updatesPendingState)
                {
                    case UpdatesPendingState.Unmodified:
                        if (newState != UpdatesPendingState.Modified)
                        {
                            // Unmodified may go to Deleted only during TransformToDeletedObject,
                            // and to any state (such as Adding) only during
                            // TransformToAddingObject.
                            if ((newState != UpdatesPendingState.Deleted || !_inTransformToDeletedObject) && !_inTransformToAddingObject)
                            {
                                throw new NotSupportedException("An unmodified object can only change to Modified ou Deleted status");
                            }
                        }
                        break;

                    case UpdatesPendingState.Modified:
                        if (newState != UpdatesPendingState.Unmodified && newState != UpdatesPendingState.Deleted)
                        {
                            throw new NotSupportedException("A Modified object can only change to Unmodified ou Deleted status");
                        }
                        break;

                    case UpdatesPendingState.Adding:
                        // Adding may also drop straight back to Unmodified, not only to Added as
                        // the message says.
                        if (newState != UpdatesPendingState.Added && newState != UpdatesPendingState.Unmodified)
                        {
                            throw new NotSupportedException("An Adding object can only change to Added status");
                        }
                        _isDelettedInternal = false;
                        break;

                    case UpdatesPendingState.Added:
                        if (newState != UpdatesPendingState.Unmodified)
                        {
                            throw new NotSupportedException("An Added object can only change to Unmodified status");
                        }
                        _isDelettedInternal = false;
                        break;

                    case UpdatesPendingState.Deleted:
                        // Leaving Deleted is allowed only to Unmodified and only inside
                        // TransformDeletedToUnmodifiedObject.
                        if (newState != UpdatesPendingState.Unmodified || !_inTransformDeletedToUnmodifiedObject)
                        {
                            throw new NotSupportedException("A Deleted object can not change its status");
                        }
                        _isDelettedInternal = false;
                        break;

                    default:
                        throw new NotImplementedException("UpdatableObjectBase.SetUpdatesPendingState");
                }


                // Traced before the field changes, so the trace receives both the old and the new
                // state.
                TraceData.SetUpdatesPendingState(this, _updatesPendingState, newState);

                // The flags are snapshotted before the assignment so that each notification below
                // fires only when its value really flips.
                bool wasModified = this.IsModified;
                bool wasUnmodified = this.IsUnmodified;
                bool wasAdding = this.IsAdding;
                bool wasAdded = this.IsAdded;
                bool wasDeleted = this.IsDeleted;

                _updatesPendingState = newState;
                RaisePropertyChanged("UpdatesPendingState");

                if (wasModified != this.IsModified)
                {
                    RaisePropertyChanged("IsModified");
                }

                if (wasUnmodified != this.IsUnmodified)
                {
                    RaisePropertyChanged("IsUnmodified");
                }

                if (wasAdding != this.IsAdding)
                {
                    RaisePropertyChanged("IsAdding");
                }

                if (wasAdded != this.IsAdded)
                {
                    RaisePropertyChanged("IsAdded");
                }

                if (wasDeleted != this.IsDeleted)
                {
                    RaisePropertyChanged("IsDeleted");
                }

                // Deletion marks the owner as having changes so the owner's edit state reflects
                // it.
                if (_updatesPendingState == UpdatesPendingState.Deleted)
                {
                    if (this.Owner != null)
                    {
                        this.Owner.SetEditState(EditState.WithChanges);
                    }
                }
            }
        }
        #endregion

        #region UpdatesPendingState
        /// <summary>
        /// Etat de l'objet pour le suivi des modifications.
        /// </summary>
        /// <value>Type énuméré <see cref="UpdatesPendingState"/></value>
        [NotifyPropertyChangedOptions(false)]
        public UpdatesPendingState UpdatesPendingState
        {
            get { return _updatesPendingState; }
        }

        /// <summary>
        /// Map sur la propriété UpdatesPendingState == UpdatesPendingState.Adding
        /// </summary>
        [NotifyPropertyChangedOptions(false, true)]
        public bool IsAdding
        {
            get { return _updatesPendingState == UpdatesPendingState.Adding; }
        }

        /// <summary>
        /// Map sur la propriété UpdatesPendingState == UpdatesPendingState.Added
        /// </summary>
        [NotifyPropertyChangedOptions(false, true)]
        public bool IsAdded
        {
            get { return _updatesPendingState == UpdatesPendingState.Added; }
        }

        /// <summary>
        /// Map sur la propriété UpdatesPendingState == UpdatesPendingState.Unmodified
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public bool IsUnmodified
        {
            get { return _updatesPendingState == UpdatesPendingState.Unmodified; }
        }

        /// <summary>
        /// Map sur la propriété UpdatesPendingState == UpdatesPendingState.Modified
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public bool IsModified
        {
            get { return _updatesPendingState == UpdatesPendingState.Modified; }
        }

        /// <summary>
        /// Map sur la propriété UpdatesPendingState == UpdatesPendingState.Deleted
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public bool IsDeleted
        {
            get { return _updatesPendingState == UpdatesPendingState.Deleted; }
        }

        internal bool IsDeletedInternal
        {
            get
            {
                if (_isDelettedInternal)
                    return _isDelettedInternal;

                // An explicit internal flag wins; otherwise an object counts as deleted when it is
                // Deleted, or when it is new (Adding or Added) and already detached from its
                // owner.
                return IsDeleted || ((IsAdded || IsAdding) && Owner == null);
            }
            set { _isDelettedInternal = value; }
        }

        #endregion // UpdatesPendingState

        #region IsDeferredRefresh
        /// <summary>
        /// Indique si le rafraîchissement est différé (comportement de la classe de base)
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public sealed override bool IsDeferredRefresh
        {
            get { return base.IsDeferredRefresh;}
        }
        #endregion

        #region Methods RestorePendingState CanClearCancelEdit

        /// <summary>
        /// Redéfinit le comportement abstrait de la méthode basée sur l'état des changements sur les données
        /// </summary>
        /// <returns><see langword="true"/> si la classe de base l'autorise ou si l'objet n'est pas dans l'état non modifié</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override bool CanClearCancelEdit
        {
            get { return base.CanClearCancelEdit || !IsUnmodified;}
        }
        #endregion // Methods RestorePendingState CanClearCancelEdit

        #region VerifyWeakEvent
        /// <remarks />
        internal override void VerifyWeakEvent()
        {
            base.VerifyWeakEvent();
        }
        #endregion

        #region Methods
        void IUpdatableObjectInternal.TransformToAddingObject()
        {
            ((IUpdatableObjectInternal)this).TransformToAddingObject(true);
        }

        void IUpdatableObjectInternal.TransformToAddingObject(bool needSetDefaultValues)
        {
            TransformToAddingObject(needSetDefaultValues);
        }

        /// <summary>
        /// Transforme l'objet en objet ajouté non persisté
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal virtual void TransformToAddingObject(bool needSetDefaultValues)
        {
            // This flag is what lets SetUpdatesPendingState accept Unmodified to Adding; the
            // finally block resets it even if the change throws.
            _inTransformToAddingObject = true;
            try
            {
                SetUpdatesPendingState(UpdatesPendingState.Adding);
            }
            finally
            {
                _inTransformToAddingObject = false;
            }
        }

        void IUpdatableObjectInternal.TransformToDeletedObject()
        {
            TransformToDeletedObject();
        }

        /// <summary>
        /// Transforme l'objet en objet supprimé (l'objet sera donc détruit dans les propriétés du parent et de la collection). Pour cela il faut:
        /// <list type="table">
        /// <listheader><term>Etat du flag UpdatesPendingState</term><description>Action</description></listheader>
        /// <item><term>Adding</term><description>Détache l'objet de son propriétaire</description></item>
        /// <item><term>Added</term><description>Détache l'objet de son propriétaire et signale les changements au propriétaire en cours d'édition</description></item>
        /// <item><term>Modified</term><description>Passe en Deleted</description></item>
        /// <item><term>Deleted</term><description>Ne fait rien</description></item>
        /// <item><term>Unmodified</term><description>Passe en Deleted</description></item>
        /// </list>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal virtual void TransformToDeletedObject()
        {
            _inTransformToDeletedObject = true;
            try
            {
                // - Adding : il n'est pas encore finalisé, on le détache
                if (this.UpdatesPendingState == UpdatesPendingState.Adding)
                {
                    // An unfinished new object is simply detached and never becomes Deleted, since
                    // there is nothing stored to delete.
                    SetOwner(null);
                    return;
                }
                else if (this.UpdatesPendingState == UpdatesPendingState.Added)
                {
                    // The owner is captured before detaching because Owner is gone after
                    // SetOwner(null); this assumes an Added object always has an owner.
                    OwnedEditableObjectBase owner = this.Owner;
                    SetOwner(null);
                    if (owner.EditState != EditState.NoEdit)
                    {
                        owner.SetEditState(EditState.WithChanges);
                    }

                    return;
                }
                // - Modified
                // - Unmodified
                // On le passe en Deleted
                else
                {
                    SetUpdatesPendingState(UpdatesPendingState.Deleted);
                }
            }
            finally
            {
                _inTransformToDeletedObject = false;
            }
        }

        void IUpdatableObjectInternal.TransformDeletedToUnmodifiedObject()
        {
            TransformDeletedToUnmodifiedObject();
        }

        /// <summary>
        /// Transforme l'objet qui était supprimé en objet non modifié
        /// </summary>
        protected internal void TransformDeletedToUnmodifiedObject()
        {
            _inTransformDeletedToUnmodifiedObject = true;
            try
            {
                // Restores to Unmodified only when the owner is an IListViewBaseInternal;
                // otherwise the object stays Deleted.
                if (Owner is IListViewBaseInternal)
                {
                    SetUpdatesPendingState(UpdatesPendingState.Unmodified);
                }
            }
            finally
            {
                _inTransformDeletedToUnmodifiedObject = false;
            }
        }

        internal override void AfterSetOwner()
        {
            base.AfterSetOwner();
            if (Owner == null)
            {
                // A new object that is detached from its owner loses its children.
                if (IsAdding || IsAdded)
                {
                    ClearChildrens();
                }
            }
        }

        /// <summary>
        /// Redéfinition de l'annulation des actions courantes concernant l'état de l'objet comme <see cref="OwnedEditableObjectBase.ClearCancelEditInternal"/>
        /// </summary>
        /// <remarks>
        /// Annule les actions suivantes commencées par le démarrage d'un edit
        /// <para />
        /// <list type="table">
        /// <listheader><term>Etat du flag UpdatesPendingState</term><description>Action</description></listheader>
        /// <item><term>Adding</term><description>Détruit l'objet (<see cref="OwnedEditableObjectBase.SetOwner"/> avec <c>null</c>)</description></item>
        /// <item><term>Added</term><description>Détruit l'objet (<see cref="OwnedEditableObjectBase.SetOwner"/> avec <c>null</c>)</description></item>
        /// <item><term>Modified</term><description>Passe l'objet en <see cref="UpdatesPendingState.Unmodified"/></description></item>
        /// <item><term>Deleted</term><description>Passe l'objet en <see cref="UpdatesPendingState.Unmodified"/> pour la pérénité de l'objet</description></item>
        /// </list>
        /// </remarks>
        protected override void ClearCancelEditInternal()
        {
            // When the cancel comes from EndEdit, the state is left untouched and only the base
            // cleanup runs.
            if (!IsCancelingFromEndEdit)
            {
                // - Adding - on le détruit à la fin car il n'est pas "fini"
                if (IsAdding || IsAdded)
                {
                    // New objects are detached only when they are not the object being cancelled
                    // itself.
                    if (!IsCancelEditObject)
                    {
                        SetOwner(null);
                    }
                }
                else if (IsDeleted)
                {
                    ((IUpdatableObjectInternal)this).TransformDeletedToUnmodifiedObject();
                }
                else
                {
                    SetUpdatesPendingState(UpdatesPendingState.Unmodified);
                }
            }
            base.ClearCancelEditInternal();
        }

        /// <summary>
        /// Redéfinition de la suppression des états de changements comme dans <see cref="OwnedEditableObjectBase.ClearUpdatesPendingInternal"/>
        /// </summary>
        protected override void ClearUpdatesPendingInternal()
        {
            // - Deleted
            if (IsDeleted)
            {
                // Committed deletions are detached from the owner rather than reset to Unmodified.
                SetOwner(null);
            }
            else
            {
                SetUpdatesPendingState(UpdatesPendingState.Unmodified);
            }

            base.ClearUpdatesPendingInternal();
        }

        void IUpdatableObject.ClearUpdatesPending()
        {
            ClearUpdatesPending();
        }

        /// <summary>
        /// Redéfinition de la finalisation des actions courantes en cours de modification concernant l'état de l'objet comme dans la classe de base <see cref="OwnedEditableObjectBase.EndEditInternal"/>
        /// </summary>
        /// <remarks>
        /// Effectue les actions suivantes lors de la fin de l'édition
        /// <para />
        /// <list type="table">
        /// <listheader><term>Etat du flag UpdatesPendingState</term><description>Action</description></listheader>
        /// <item><term>Adding</term><description>Passe l'objet en <see cref="UpdatesPendingState.Added"/></description></item>
        /// <item><term>Added</term><description>Ne fait rien</description></item>
        /// <item><term>Modified</term><description>Passe l'objet en <see cref="UpdatesPendingState.Modified"/></description></item>
        /// <item><term>Unmodified</term><description>Passe l'objet en <see cref="UpdatesPendingState.Modified"/></description></item>
        /// </list>
        /// </remarks>
        protected override void EndEditInternal()
        {
            // The base runs first, then the state moves: Adding becomes Added, Added is left as
            // is, and every other state becomes Modified.
            base.EndEditInternal();
            if (IsAdding)
            {
                SetUpdatesPendingState(UpdatesPendingState.Added);
            }
            else if (!IsAdded)
                SetUpdatesPendingState(UpdatesPendingState.Modified);
        }
        #endregion // Methods

        /// <remarks/>
        protected override bool EnableValidation(ref bool isValidated)
        {
            // A parent being added forces validation, and the short-circuit skips base validation
            // in that case.
            return ParentInAdding() || base.EnableValidation(ref isValidated);
        }

        private bool ParentInAdding()
        {
            if (!CanInvokeEvents) return false;
            bool shouldMakeChildConsistent;
            UpdatableObjectBase parentAsUpdatable = Owner as UpdatableObjectBase;
            if (parentAsUpdatable != null)
            {
                // tester le owner
                if (Owner.Owner == null)
                {
                    // At the top of an owner chain, only an unvalidated Adding parent needs its
                    // children built.
                    shouldMakeChildConsistent = parentAsUpdatable.IsAdding && !parentAsUpdatable.IsValidated;
                }
                else
                {
                    // The check recurses up the owner chain, so the answer comes from the topmost
                    // updatable owner.
                    shouldMakeChildConsistent = parentAsUpdatable.ParentInAdding();
                }
            }
            else
            {
                shouldMakeChildConsistent = IsAdding && !IsValidated && IsRecordable;
            }
            if (shouldMakeChildConsistent)
            {
                // L'image de l'objet n'étant pas initialisée correctement, l'instance ne doit pas demander des childrens à l'initialisation du framework
                foreach (PropertyDescriptor pdc in TypeDescriptor.GetProperties(this))
                {
                    // Reading each non-primitive, non-framework property that has no child yet
                    // makes the getter create it.
                    if (!TypeHelper.IsPrimitive(pdc.PropertyType)
                        && !IsPropertyHostedByFramework(pdc))
                    {
                        if (GetChildren(pdc.Name) == null)
                        {
                            pdc.GetValue(this);
                        }
                    }
                }
            }
            return shouldMakeChildConsistent;
        }

    }
}
