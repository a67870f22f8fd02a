/*
 * Keeps a parent/child tree of bindable objects and lets handlers registered on a node also be
 * found through its ancestors. SetOwner is the single path for re-parenting: it detaches the node
 * from the old owner, attaches it to the new one, then raises change notifications. Children live
 * in a hash set with a cached list snapshot, so they can be read by index. Weak-event handlers are
 * stored per event index, and GetHandlers walks up the owner chain to collect them. The generic
 * subclass adds typed access and a lazily filled cache of children keyed by owner property name.
 */
using System.Collections.Generic;
using Lanlavik.ComponentModel;
using System.Linq;
using Lanlavik.Data.MetaData;
using System.ComponentModel;
using System;
using System.Diagnostics.CodeAnalysis;
namespace Lanlavik.Data
{
    /// <summary>
    /// Classe gérant l'objet parent d'un objet d'affaire modifiable, et expose une liste d'objet d'affaire
    /// contenue en interne.
    /// </summary>
	public abstract class OwnedBindableObjectBase : BindableObjectBase, IOwnedBindableObjectBaseInternal, IHandlersRepository
	{
		/// <summary>
		/// Stays null until the first child is added, so every reader must treat null as "no
		/// children".
		/// </summary>
		private HashSet<OwnedBindableObjectBase> _childrens;
		internal HashSet<OwnedBindableObjectBase> ChildrensHashSet { get { return _childrens; } }
		/// <summary>
		/// Cached copy of the set that gives children a stable index order; null means it must be
		/// rebuilt.
		/// </summary>
		private List<OwnedBindableObjectBase> _childrensInternal;
		private List<OwnedBindableObjectBase> ChildrensInternal
		{
			get
			{
			    if (_childrensInternal == null)
			    {
			        _childrensInternal = _childrens.ToList();
			    }

			    return _childrensInternal;
			}
		}
		private OwnedBindableObjectBase _owner;
		private string _ownerPropertyName;
		/// <summary>
		/// Becomes false once the owner is set to null, which silences notifications through
		/// CanRaiseProperty.
		/// </summary>
		private bool _isAlive = true;
        /// <summary>
        /// Maps a weak-event index to either one Delegate or a List of Delegate, so the common
        /// single-handler case needs no list.
        /// </summary>
        private Dictionary<int, object> _delegates;
		/// <summary>
		/// Nesting counter; while above zero, adding or removing children keeps the old index
		/// snapshot instead of discarding it.
		/// </summary>
		private int _countDeletingChildrens;

		public OwnedBindableObjectBase()
		{
		}
		/// <summary>
		/// Constructeur rattachant l'objet à son propriétaire
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected OwnedBindableObjectBase(OwnedBindableObjectBase owner)
		{
			this.SetOwner(owner);
		}

		[NotifyPropertyChangedOptions(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override bool CanRaiseProperty
		{
			get
			{
				// Notifications are allowed only if this node and every ancestor up the owner
				// chain allow them.
				bool result = _isAlive && base.CanRaiseProperty;

				if (result && this.Owner != null)
				{
					return this.Owner.CanRaiseProperty;
				}

				return result;
			}
		}

		// owner
		[NotifyPropertyChangedOptions(false)]
		public OwnedBindableObjectBase Owner { get { return _owner; } }
		[NotifyPropertyChangedOptions(false)]
		public bool IsOwned { get { return _owner != null; } }
		[NotifyPropertyChangedOptions(false)]
		public string OwnerPropertyName { get { return _ownerPropertyName; } }
		[NotifyPropertyChangedOptions(false)]
		public int ChildrenCount { get { return _childrens == null ? 0 : _childrens.Count; } }

		// delegates
		private Dictionary<int, object> Delegates
		{
			get
			{
				if (this._delegates == null)
				{
					this._delegates = new Dictionary<int, object>();
				}

				return this._delegates;
			}
		}

		public bool IsOwnerOf(object item)
		{
			// Returns true for the item itself, for a direct child, or for any deeper descendant;
			// any other type gives false.
			IOwnedBindableObjectBaseInternal children = item as IOwnedBindableObjectBaseInternal;

			if (children != null)
			{
				if (children.Equals(this))
				{
					return true;
				}

			    for (int i = 0; i < ChildrenCount; i++)
			    {
			        if (GetChildren(i).Equals(children))
			        {
			            return true;
			        }
			    }

			    // Direct children are checked first, then each subtree is searched recursively.
			    for (int i = 0; i < ChildrenCount; i++)
			    {
			        if (GetChildren(i).IsOwnerOf(item))
			        {
			            return true;
			        }
			    }
			}

			return false;
		}

		void IWorkingStateOwned.SetOwner(OwnedBindableObjectBase owner)
		{
			SetOwner(owner);
		}

		internal void SetOwner(OwnedBindableObjectBase owner)
		{
			if (this.Owner != owner)
			{
                this.BeforeSetOwner( owner );

				// A node with no owner is treated as not alive.
				_isAlive = owner != null;

				if (_owner != null)
				{
					// Runs before SetOwnerPropertyName(null), so the generic override can still
					// read the old name and drop it from the name cache.
					_owner.RemoveChildren(this);
				}

				if (owner != null)
				{
					owner.AddChildren(this);
				}

				RaisePropertyChanged("Owner");
				RaisePropertyChanged("IsOwned");
				RaisePropertyChanged("ChildrenCount");

				this.SetOwnerPropertyName(null);

				this.AfterSetOwner();
			}
		}

        internal virtual void BeforeSetOwner( OwnedBindableObjectBase newOwner )
        {
        }

        internal virtual void AfterSetOwner()
        {
        }

		[EditorBrowsable( EditorBrowsableState.Never )]
		protected void ClearChildrens()
		{
			// Each child clears its own subtree and then detaches itself from this node.
			for (int i = this.ChildrenCount - 1; i >= 0; i--)
			{
				OwnedBindableObjectBase children = this.GetChildren(i);
				if (children != null)
				{
					children.ClearChildrens();
				}
			}
			// Finally detaches this node from its own owner.
			this.SetOwner(null);
		}

		internal void SetOwnerPropertyName(string propertyName)
		{
			if (!String.Equals(_ownerPropertyName, propertyName, StringComparison.Ordinal))
			{
				_ownerPropertyName = propertyName;
				RaisePropertyChanged("OwnerPropertyName");
			}
		}

		private void AddChildren(OwnedBindableObjectBase children)
		{
			if (_childrens == null)
			{
				_childrens = new HashSet<OwnedBindableObjectBase>();
			}
			_childrens.Add(children);
			this.InvalidateChildrensInternal();
			// The new owner writes the back-reference itself; the reverse happens in
			// RemoveChildren.
			children._owner = this;
		}

		internal virtual void RemoveChildren(OwnedBindableObjectBase children)
		{
			if (_childrens == null)
			{
				// Throws when this node never had any child, even if the argument is not a child
				// of this node.
				throw new ArgumentException("OwnedBindableObjectBase.RemoveChildren : no children exists !");
			}
			else
			{
				_childrens.Remove(children);
				children._owner = null;
				this.InvalidateChildrensInternal();
			}
		}

		public OwnedBindableObjectBase GetChildren(int index)
		{
			if (_childrens == null)
			{
				throw new ArgumentException("OwnedBindableObjectBase.GetChildren : no children exists !");
			}
			
			// Index refers to the cached snapshot; an index outside it throws from the list.
			return this.ChildrensInternal[index];
		}

		private void InvalidateChildrensInternal()
		{
			if (_countDeletingChildrens == 0)
			{
				// During a deleting batch the stale snapshot is kept, so index-based loops over
				// the children do not shift while entries are removed.
				_childrensInternal = null;
			}
		}

		internal void BeginDeletingChildrens()
		{
			// Calls must be paired with EndDeletingChildrens; the snapshot is rebuilt only when
			// the count returns to zero.
			_countDeletingChildrens++;
		}

		internal void EndDeletingChildrens()
		{
			_countDeletingChildrens--;
			if (_countDeletingChildrens == 0)
			{
				this.InvalidateChildrensInternal();
			}
		}

		public void AddHandler( WeakEvent weakEvent, Delegate handler )
		{
		    object delegateOnInt;

		    // Example: adding h1 stores h1 itself; adding h2 then replaces it with the list [h1,
		    // h2].
		    if (this.Delegates.TryGetValue( weakEvent.Index, out delegateOnInt ))
            {
                List<Delegate> list = delegateOnInt as List<Delegate>;

                if (list == null)
                {
                    list = new List<Delegate>();
                    list.Add((Delegate)delegateOnInt);

                    this.Delegates[weakEvent.Index] = list;
                }

                list.Add(handler);
            }
		    else
		    {
		        this.Delegates.Add(weakEvent.Index, handler);
		    }
		}

		public void RemoveHandler( WeakEvent weakEvent, Delegate handler )
		{
		    object delegateOnInt;

            if (Delegates.TryGetValue(weakEvent.Index, out delegateOnInt))
            {
                List<Delegate> list = delegateOnInt as List<Delegate>;

                if (list != null)
                {
                    list.Remove( handler );

                    if (list.Count == 0)
                    {
                        Delegates.Remove( weakEvent.Index );
                    }
                    else if (list.Count == 1)
                    {
                        Delegates[weakEvent.Index] = list[0];
                    }
                }
                else
                {
                    // A lone delegate is removed only when it matches the handler passed in.
                    if (object.Equals( delegateOnInt, handler ))
                    {
                        Delegates.Remove( weakEvent.Index );
                    }
                }
            }
		}

		public void GetHandlers( WeakEvent weakEvent, object sender, ref List<Delegate> result )
		{
            // Hook for subclasses; it runs before any lookup.
            this.VerifyWeakEvent();

            object delegateOnInt;

		    if (_delegates != null && _delegates.TryGetValue( weakEvent.Index, out delegateOnInt ))
		    {
		        // The result list is created only when this node has entries, so it can stay null
		        // if no node in the chain has handlers.
		        if (result == null)
		        {
		            result = new List<Delegate>();
		        }

                List<Delegate> list = delegateOnInt as List<Delegate>;

                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        result.Add(list[i]);
                    }
                }
                else
                {
                    result.Add((Delegate)delegateOnInt);
                }
            }

		    // Handlers from the owner chain are appended after this node's own handlers, so
		    // ancestors' handlers also reach descendants' senders.
		    IHandlersRepository parentHandlers = ParentHandlersRepository;
		    if (parentHandlers != null)
		    {
		        parentHandlers.GetHandlers( weakEvent, sender, ref result );
		    }
		}

	    internal virtual void VerifyWeakEvent()
        {
        }

	    [EditorBrowsable( EditorBrowsableState.Never )]
        protected virtual IHandlersRepository ParentHandlersRepository
        {
            get
            {
                // By default the owner is the parent repository; subclasses can redirect or cut
                // the chain.
                return this.Owner;
            }
        }

		IOwnedBindableObjectBase IOwnedBindableObjectBase.GetChildren(int index)
		{
			return this.GetChildren(index);
		}

		IOwnedBindableObjectBase IOwnedBindableObjectBase.Owner
		{
			get
			{
				return this.Owner;
			}
		}

		void IOwnedBindableObjectBaseInternal.ResetOwner()
		{
			ResetOwner();
		}

		/// <summary>
		/// Detaches this node through the usual SetOwner path, which also clears its owner property
		/// name.
		/// </summary>
		internal void ResetOwner()
		{
			this.SetOwner(null);
		}

	    internal override bool IsThereAnyPropertyChangedNotificationsOnStandby()
	    {
	        bool returnedValue = base.IsThereAnyPropertyChangedNotificationsOnStandby();

	        // Children are asked only when this node has nothing pending, and the loop stops at
	        // the first child that reports pending notifications.
	        if (!returnedValue)
	        {
                for (int i = 0; i < this.ChildrenCount; i++)
                {
                    OwnedBindableObjectBase child = this.GetChildren(i);
                    if (child != null)
                    {
                        returnedValue = child.IsThereAnyPropertyChangedNotificationsOnStandby();
                        if (returnedValue)
                        {
                            break;
                        }
                    }
                }
	        }

            return returnedValue;
        }
	}

    /// <summary>
    /// Classe gérant l'objet parent d'un objet d'affaire modifiable, et expose une liste d'objet d'affaire
    /// contenu en interne.
    /// </summary>
    public abstract class OwnedBindableObjectBase<TEntity> : OwnedBindableObjectBase
        where TEntity : OwnedBindableObjectBase
    {
        [NotifyPropertyChangedOptions(false)]
        public new TEntity Owner
        {
            get
            {
                // The cast throws if the owner is not a TEntity.
                return (TEntity)base.Owner;
            }
        }

        public new TEntity GetChildren(int index)
        {
            // Children of other types are returned as null rather than throwing.
            object children = base.GetChildren(index);
            if (children is TEntity)
            {
                return (TEntity)children;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Filled only by the name lookup; RemoveChildren keeps it consistent when a child is
        /// detached.
        /// </summary>
        private Dictionary<string, TEntity> _childrensByName;

        internal override void RemoveChildren(OwnedBindableObjectBase children)
        {
            // The name is removed before the base call, while the child still carries its owner
            // property name.
            if (_childrensByName != null && children.OwnerPropertyName != null)
            {
                _childrensByName.Remove(children.OwnerPropertyName);
            }
            base.RemoveChildren(children);
        }

        public TEntity GetChildren(string childrenName)
        {
            TEntity returnedValue;
            returnedValue = null;

            if (_childrensByName != null)
            {
                // Cache hit; the value is returned without scanning the children.
                if (_childrensByName.TryGetValue(childrenName, out returnedValue))
                {
                    return returnedValue;
                }
            }

            // On a miss, children are scanned by OwnerPropertyName and the first match is cached.
            // If nothing matches, null is returned and nothing is cached.
            for (int i = 0; i < this.ChildrenCount; i++)
            {
                TEntity child = this.GetChildren(i);

                if (child != null && childrenName.Equals(child.OwnerPropertyName))
                {
                    if (_childrensByName == null)
                    {
                        _childrensByName = new Dictionary<string, TEntity>();
                    }
                    _childrensByName.Add(childrenName, child);

                    returnedValue = child;
                    break;
                }
            }
            return returnedValue;
        }
    }
}
