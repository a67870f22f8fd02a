/*
 * Tracks, for a cloned object graph, the child mementos recorded under each key so that original
 * objects can be restored from their clones. The generic base keeps a dictionary from each key to
 * a list of child mementos. Complete adds children as their clones finish, and
 * GetMementoForRestore reduces each list to one memento, merging several into a copy when a key
 * was recorded more than once. EntityProgressiveMemento keys children by the owning property name
 * and restores either by delegating to IDeepRestorable or by walking the type's member
 * descriptors.
 */
using System;
using System.Collections.Generic;
using Lanlavik.ComponentModel;
using System.Collections;

namespace Lanlavik.Data.Backup
{
    internal abstract class ProgressiveMemento<TKeyForChildren> : ProgressiveMemento
    {
        /// <summary>
        /// A key can hold several mementos when it was completed more than once, and list
        /// subclasses may store null lists here.
        /// </summary>
        private readonly Dictionary<TKeyForChildren, List<ProgressiveMemento>> _mementosChildren;

        /// <summary>
        /// The copy starts with an empty children dictionary, which subclasses fill as they need.
        /// </summary>
        protected ProgressiveMemento(ProgressiveMemento<TKeyForChildren> memento) : base(memento)
        {
            _mementosChildren = new Dictionary<TKeyForChildren, List<ProgressiveMemento>>();
        }

        protected ProgressiveMemento(object originalObject, IMementoHost host) : base(originalObject,host)
        {
            _mementosChildren = new Dictionary<TKeyForChildren, List<ProgressiveMemento>>();
        }

        internal Dictionary<TKeyForChildren, List<ProgressiveMemento>> MementosChildren
        {
            get { return _mementosChildren; }
        }

        /// <summary>
        /// A null or empty list maps to null, and a list of one maps to its only entry. Two or more
        /// entries are merged by the first entry's CreateCopyForRestore over the whole list; for
        /// example, a key holding [a, b] yields a.CreateCopyForRestore([a, b]).
        /// </summary>
        protected Dictionary<TKeyForChildren, ProgressiveMemento> GetMementoForRestore()
        {
            Dictionary<TKeyForChildren, ProgressiveMemento> result = new Dictionary<TKeyForChildren, ProgressiveMemento>();
            foreach (KeyValuePair<TKeyForChildren, List<ProgressiveMemento>> keyMementoList in MementosChildren)
            {
                ProgressiveMemento memento;
                if (keyMementoList.Value == null || keyMementoList.Value.Count == 0)
                {
                    memento = null;
                }
                else if (keyMementoList.Value.Count == 1)
                {
                    memento = keyMementoList.Value[0];
                }
                else
                {
                    memento = keyMementoList.Value[0].CreateCopyForRestore(keyMementoList.Value);
                }
                result.Add(keyMementoList.Key, memento);
            }
            return result;
        }

        /// <summary>
        /// Exposes the dictionary without its key type, so that CreateCopyForRestore can read the
        /// children of any memento.
        /// </summary>
        internal override IDictionary GetMementosChildren()
        {
            return MementosChildren;
        }

    }

    internal class EntityProgressiveMemento<TEntity> : ProgressiveMemento<string> where TEntity : class
    {

        protected EntityProgressiveMemento(EntityProgressiveMemento<TEntity> memento)
            : base(memento)
        {

        }

        public EntityProgressiveMemento(TEntity originalObject, IMementoHost host, ProgressiveMemento childMemento)
            : base(originalObject, host)
        {
            //Initialisation des clonedObject pour la propriété map au cas je suis base d'une classe abstraite ou une interface
            if (childMemento != null)
            {
                // The child is registered under its host's property name as soon as this memento
                // is created.
                this.MementosChildren.Add(childMemento.Host.OwnerPropertyName, new List<ProgressiveMemento> { childMemento });
            }
        }

        /// <summary>
        /// Etape 1 : appelé lorsque le clone est fini, permet donc de savoir que son cloned n'a plus de propriété transient à jour.
        /// </summary>
        protected override void Complete(ProgressiveMemento childMemento)
        {
            // The first child for a property starts a new list. A later child is appended only if
            // its clone differs from the clone of the first entry, and an equal clone raises
            // NotImplementedException.
            if (!MementosChildren.ContainsKey(childMemento.Host.OwnerPropertyName))
            {
                MementosChildren.Add(childMemento.Host.OwnerPropertyName, new List<ProgressiveMemento> { childMemento });
            }
            else
            {
                List<ProgressiveMemento> mementos = MementosChildren[childMemento.Host.OwnerPropertyName];
                if (!Object.Equals(mementos[0].ClonedObject, childMemento.ClonedObject))
                {
                    mementos.Add(childMemento);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Etape 2 : Restaure l'objet original qui a servi à générer le clone
        /// </summary>
        protected override void RestoreInternal()
        {
            RestoreReference(OriginalObject, ClonedObject);
        }

        /// <summary>
        /// Builds a memento with no children, then keeps, for each property name, the first
        /// children list found across the given mementos in order. Later lists for the same name
        /// are ignored.
        /// </summary>
        internal override ProgressiveMemento CreateCopyForRestore(List<ProgressiveMemento> childMementos)
        {
            EntityProgressiveMemento<TEntity> memento = new EntityProgressiveMemento<TEntity>(this);
            foreach (ProgressiveMemento currentMemento in childMementos)
            {
                foreach (DictionaryEntry mementoChild in currentMemento.GetMementosChildren())
                {
                    String propertyName = (String)mementoChild.Key;
                    if (!memento.MementosChildren.ContainsKey(propertyName))
                    {
                        memento.MementosChildren.Add(propertyName, (List<ProgressiveMemento>)mementoChild.Value);
                    }
                }
            }
            return memento;
        }

        private void RestoreReference(Object originalObject, Object clonedObject)
        {
            // Objects implementing IDeepRestorable restore themselves from the clone, and all
            // other objects go through member descriptors.
            IDeepRestorable deepRestorableObject = originalObject as IDeepRestorable;
            if (deepRestorableObject != null)
            {
                //CODE IDEAL POUR RESTAURER. On fait deleguer la restauration a l'entité qui doit implementer
                //la restauration en elle meme sans passer par la reflection = + rapide et  evite de se taper le probleme des liste protected et nouvelle list etc..
                deepRestorableObject.Restore(clonedObject);
            }
            else
            {
                InternalRestoreReference(originalObject, clonedObject);
            }
        }

        /// <summary>
        /// Each cloneable or restorable member gets a value written back to the original. When a
        /// child memento exists and the clone's value differs from that memento's original, the
        /// clone's value wins; otherwise the child is restored and its original object is used.
        /// Without a child memento, a member whose clone value equals its current value is skipped.
        /// </summary>
        protected void InternalRestoreReference(Object originalObject, Object clonedObject)
        {
            IMemberDescriptor[] memberInfos = TypeDescriptorManager.GetInstance(originalObject.GetType()).MemberDescriptors;

            Dictionary<String, ProgressiveMemento> mementoForRestore = GetMementoForRestore();
            foreach (IMemberDescriptor memberInfo in memberInfos)
            {
                if (memberInfo.IsCloneableOrRestaurable)
                {
                    Object valueFromClone = memberInfo.GetValue(clonedObject);
                    // Members whose MemberType is None skip the memento lookup and always take the
                    // clone's value.
                    if (memberInfo.MemberType != MemberType.None)
                    {
                        Object valueToRestore;
                        ProgressiveMemento memento;
                        if (mementoForRestore.TryGetValue(memberInfo.Name, out memento))
                        {
                            if (!Object.Equals(valueFromClone, memento.OriginalObject))
                            {
                                //cas ou la valeur a changee depuis le clonage
                                valueToRestore = valueFromClone;
                            }
                            else
                            {
                                memento.Restore();
                                valueToRestore = memento.OriginalObject;
                            }
                        }
                        else
                        {
                            Object currentValue = memberInfo.GetValue(OriginalObject);
                            if (Object.Equals(valueFromClone, currentValue))
                            {
                                //cas ou la valeur est identique à celle du clonage
                                continue;
                            }
                            valueToRestore = valueFromClone;
                        }
                        // A null value to restore leaves the clone's value in place.
                        if (valueToRestore != null)
                            valueFromClone = valueToRestore;
                    }
                    memberInfo.SetValue(originalObject, valueFromClone);
                }
            }
        }
    }
}
