/*
 * Restores lists from their clones by keying child mementos on the list items themselves. The
 * constructor seeds one entry per item and attaches the given child memento to the matching item,
 * and Complete appends mementos only for items already seeded. RestoreInternal clears the original
 * list and refills it from the restore map, restoring each item's memento first.
 * ListProgressiveMemento keys on the items directly, while ListPrimitiveProgressiveMemento keys on
 * IPrimitiveEntityInternal wrappers and writes back their Value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data.Backup
{
    internal abstract class ListProgressiveMemento<TType> : ProgressiveMemento<TType>
    {
        /// <summary>
        /// The copy keeps every item key but gives each a null list, so that the merge in
        /// CreateCopyForRestore can tell which keys still lack mementos.
        /// </summary>
        protected ListProgressiveMemento(ListProgressiveMemento<TType> memento)
            : base(memento)
        {
            foreach (TType objChild in memento.MementosChildren.Keys)
            {
                this.MementosChildren.Add(objChild, null);
            }
        }

        protected abstract ListProgressiveMemento<TType> CreateCopyForRestore();

        protected ListProgressiveMemento(IList originalObject, IList listForInitializedMememtosChildren, IMementoHost host, ProgressiveMemento childMemento)
            : base(originalObject, host)
        {
            //Initialisation des clonedObject pour la propriété map au cas je suis base d'une classe abstraite ou une interface
            TType filterType = childMemento == null ? default(TType) : (TType)childMemento.OriginalObject;
            // Items are dictionary keys, so a duplicate item in the list makes Add throw.
            foreach (Object item in listForInitializedMememtosChildren)
            {
                this.MementosChildren.Add((TType)item, object.Equals(filterType, item) ? new List<ProgressiveMemento>() { childMemento } : new List<ProgressiveMemento>());
            }
        }

        /// <summary>
        /// Etape 1 : appelé lorsque le clone est fini, permet donc de savoir que son cloned n'a plus de propriété transient à jour.
        /// </summary>
        protected sealed override void Complete(ProgressiveMemento childMemento)
        {
            TType itemToComplete = (TType)childMemento.OriginalObject;
            List<ProgressiveMemento> mementos;
            // A memento for an item that was not present when the list was seeded is dropped.
            if (MementosChildren.TryGetValue(itemToComplete, out mementos))
            {
                MementosChildren[itemToComplete].Add(childMemento);
            }
        }

        /// <summary>
        /// Etape 2 : Restaure l'objet original qui a servi à générer le clone
        /// </summary>
        protected sealed override void RestoreInternal()
        {
            IList originalObjs = (IList)OriginalObject;
            // The original list is emptied first and then rebuilt from the keys of the restore
            // map, so the item instances that were seeded are what get added back.
            originalObjs.Clear();

            foreach (KeyValuePair<TType, ProgressiveMemento> keyMemento in this.GetMementoForRestore())
            {
                if (keyMemento.Value != null)
                {
                    keyMemento.Value.Restore();
                }
                Object originalObject = GetOriginalObjectToRestore(keyMemento.Key);
                originalObjs.Add(originalObject);
            }
        }

        /// <summary>
        /// For each key the copy already holds with a null list, this takes the first non-empty
        /// list found among the given mementos. Keys that are still null afterwards map to no
        /// memento in GetMementoForRestore.
        /// </summary>
        internal sealed override ProgressiveMemento CreateCopyForRestore(List<ProgressiveMemento> childMementos)
        {
            ListProgressiveMemento<TType> memento = CreateCopyForRestore();
            foreach (ProgressiveMemento currentMemento in childMementos)
            {
                foreach (DictionaryEntry mementoChild in currentMemento.GetMementosChildren())
                {
                    TType propertyName = (TType)mementoChild.Key;
                    List<ProgressiveMemento> mementoChildValue = (List<ProgressiveMemento>)mementoChild.Value;
                    if(mementoChildValue.Count > 0 && memento.MementosChildren.ContainsKey(propertyName) && memento.MementosChildren[propertyName]==null)
                        memento.MementosChildren[propertyName] = mementoChildValue;
                }
            }
            return memento;
        }

        protected virtual Object GetOriginalObjectToRestore(TType originalObject)
        {
            return originalObject;
        }
    }

    internal class ListProgressiveMemento : ListProgressiveMemento<Object>
    {
        protected ListProgressiveMemento(ListProgressiveMemento memento)
            : base(memento)
        {

        }

        public ListProgressiveMemento(IList originalObject, IMementoHost host, ProgressiveMemento childMemento)
            : base(originalObject, originalObject, host, childMemento)
        {
        }

        protected sealed override ListProgressiveMemento<Object> CreateCopyForRestore()
        {
            return new ListProgressiveMemento(this);
        }
    }

    internal class ListPrimitiveProgressiveMemento : ListProgressiveMemento<IPrimitiveEntityInternal>
    {
        protected ListPrimitiveProgressiveMemento(ListPrimitiveProgressiveMemento memento)
            : base(memento)
        {
        }

        public ListPrimitiveProgressiveMemento(IList originalObject, IList primitiveList, IMementoHost host, ProgressiveMemento childMemento)
            : base(originalObject, primitiveList, host, childMemento)
        {
        }

        /// <summary>
        /// Primitive items are stored wrapped, and the restored list receives the unwrapped Value.
        /// </summary>
        protected sealed override Object GetOriginalObjectToRestore(IPrimitiveEntityInternal originalObject)
        {
            return originalObject.Value;
        }

        protected sealed override ListProgressiveMemento<IPrimitiveEntityInternal> CreateCopyForRestore()
        {
            return new ListPrimitiveProgressiveMemento(this);
        }
    }
}
