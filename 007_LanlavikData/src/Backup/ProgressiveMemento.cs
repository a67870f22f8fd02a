/*
 * Base memento that takes a snapshot of an object when created and can write it back once. Each
 * memento takes a version number from a shared counter and copies its original object. On creation
 * it passes itself up the host's Owner chain, so each ancestor host either gets a new memento or
 * completes its existing one. Subclasses supply how to restore, how to take in a child memento,
 * and how to list or copy children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lanlavik.ComponentModel;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data.Backup
{
	abstract class ProgressiveMemento : IMemento
	{
		#region Champs particuliers à l'interface IMemento

		readonly int _version;

		public int Version
		{
			get { return _version; }
		}

		readonly IMementoHost _host;

		internal IMementoHost Host
		{
			get { return _host; }
		}

		readonly object _originalObject;

		public object OriginalObject
		{
			get { return _originalObject; }
		}

		private object _clonedObject;

		public object ClonedObject
		{
			get { return _clonedObject; }
		}

		public bool CanRestore
		{
			get
			{
				return (OriginalObject != null) && (ClonedObject != null);
			}
		}

		protected abstract void RestoreInternal();

		/// <summary>
		/// Returns false when there is nothing to restore. After a restore the copy is dropped, so
		/// a second call returns false.
		/// </summary>
		public bool Restore()
		{
			if (!CanRestore)
			{
				return false;
			}
			RestoreInternal();
			Clear();
			return true;
		}

		public static int VersionTotal;

		#endregion

		public void Clear()
		{
			_clonedObject = null;
		}

		#region Constructeurs

		/// <summary>
		/// Takes its own fresh copy and version number first, then replaces that copy with the
		/// source memento's copy.
		/// </summary>
		protected ProgressiveMemento(ProgressiveMemento memento)
			: this(memento.OriginalObject, memento.Host)
		{
			_clonedObject = memento.ClonedObject;
		}

		protected ProgressiveMemento(object originalObject, IMementoHost host)
		{
			// E.g. the first memento gets version 0 and leaves VersionTotal at 1.
			_version = VersionTotal++;
			_host = host;
			_originalObject = originalObject;
			_clonedObject = this.Copy();
		}
		#endregion

		private object Copy()
		{
			return CloneableManager.PartialCopyForMemento(OriginalObject);
		}

		/// <summary>
		/// Walks up one owner at a time. A parent host without a memento gets a new one built
		/// around this child, and the walk goes on from there. A parent that already has one takes
		/// in this child through Complete, and the walk stops. The casts throw if the parent's
		/// memento is not a ProgressiveMemento.
		/// </summary>
		internal void DistributeToParent(IMementoHost host)
		{
			IMementoHost parentHost = host.Owner as IMementoHost;
			if (parentHost != null)
			{
				if (parentHost.Memento == null)
				{
					ProgressiveMemento memento = (ProgressiveMemento)parentHost.CreateMemento(this);
					parentHost.Memento = memento;
					memento.DistributeToParent(parentHost);
				}
				else
				{
					ProgressiveMemento memento = (ProgressiveMemento)parentHost.Memento;
					memento.Complete(this);
				}
			}
		}

		void IMemento.DistributeToParent(IMementoHost host)
		{
			DistributeToParent(host);
		}

		internal abstract ProgressiveMemento CreateCopyForRestore(List<ProgressiveMemento> childMementos);

		internal abstract IDictionary GetMementosChildren();

		protected abstract void Complete(ProgressiveMemento childMemento);
	}
}
