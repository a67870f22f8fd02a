/*
 * Gives bindable objects a one-way frozen flag and a copy step: Freeze sets the flag, after which
 * CheckIsNotFrozen throws, and Clone builds a new TSelf and lets Assign copy state into it.
 */
using System;

namespace Lanlavik.Data
{
	public class FreezableBindableObjectBase<TSelf>
		: BindableObjectBase, IDeepCloneable
		where TSelf : FreezableBindableObjectBase<TSelf>, new()
	{
		#region Members

		#region Public Members

		public bool IsFrozen	{	get	{	return this._isFrozen;	}	}

		#endregion	//Public Members

		#region Private Members

		private bool _isFrozen = false;

		#endregion	//Private Members 

		#endregion  //Members

		#region Methods

		#region Protected Methods

		protected virtual void Assign(TSelf source)
		{
			// no operation, shall be overridden if more assertive asssignemnt is needed.
		}

		#endregion	//Protected Methods

		#region Public Methods

		public virtual void Freeze()
		{
			this._isFrozen = true;
		}

		protected void CheckIsNotFrozen()
		{
			if (this._isFrozen)
			{
				throw new System.InvalidOperationException("This objet is frozen");
			}
		}

		public TSelf Clone()
		{
			TSelf item = new TSelf();
			// The base Assign copies nothing, so each subtype must override it to carry its state;
			// the base version also leaves the copy unfrozen.
			item.Assign((TSelf)this);
			return item;
		}

		#endregion //Public Methods

		#endregion //Methods

		#region IDeepCloneable Members

		object IDeepCloneable.Clone()
		{
			return this.Clone();
		}

		#endregion
	}
}
