/*
 * Takes a deep-copy snapshot of an object when constructed, and later writes that snapshot back
 * onto the same live objects, keeping the original instances rather than the copies. The copy
 * graph filled by CloneableManager.DeepCopy maps each clone back to the original it came from. A
 * second graph, new for each restore, records the clone-to-original pairs already handled, so
 * shared and cyclic references are restored once. Lists and dictionaries are emptied and refilled.
 * Other objects either restore themselves through IDeepRestorable or have their described members
 * written back one by one.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Lanlavik.ComponentModel;
using Lanlavik.Data.Backup;
using Lanlavik.Reflection;
using Lanlavik.ComponentModel.Caching;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data
{
	internal class ObjectBackupManager : IMemento
	{
        /// <summary>
        /// Used only for members declared as System.Object, whose restore path depends on the
        /// original value's runtime type.
        /// </summary>
        private static readonly Type _IListType = typeof(IList);
        private static readonly Type _IDictionaryType = typeof(IDictionary);
        private static readonly Type _stringType = typeof(string);

        /// <summary>
        /// The live object that Restore writes into; Clear keeps it and drops only the snapshot.
        /// </summary>
        private object _originalObject;
        private object _clonedObject;
        /// <summary>
        /// Copy graph that GetOriginalObjectFromGraph searches to turn a clone into its original. A
        /// graph passed to the constructor is used as it is, so Clear also empties the caller's
        /// graph.
        /// </summary>
        private GraphReference _graphClone;

        public ObjectBackupManager(object originalObject) : this(originalObject,null)
        {

        }
        
        /// <summary>
        /// The snapshot is taken here, so it holds the state at construction; a null object makes
        /// Copy throw ArgumentNullException.
        /// </summary>
        public ObjectBackupManager(object originalObject, GraphReference childGraphReference)
        {
            Copy(originalObject, childGraphReference);
        }

	    public object OriginalObject
	    {
	        get { return _originalObject; }
	    }

	    public object ClonedObject
	    {
            get { return _clonedObject; }
	    }

        internal GraphReference GraphClone
	    {
            get { return _graphClone; }
	    }

        public bool CanRestore
        {
            get
            {
                return _originalObject != null && _clonedObject != null;
            }
        }

        public bool Restore()
        {
            return Restore(true);
        }

        /// <summary>
        /// Each call uses a fresh GraphReference, so pairs visited in one restore never
        /// short-circuit the next. With shouldClear false the snapshot is kept, CanRestore stays
        /// true, and the same state can be restored again.
        /// </summary>
        internal bool Restore(bool shouldClear)
        {
            if (!CanRestore) return false;

            IList originalListObject = _originalObject as IList;
            if (originalListObject != null)
                RestoreCollection(originalListObject, (IList) _clonedObject,new GraphReference());
            else
                Restore(_originalObject, _clonedObject,new GraphReference());

            if (shouldClear) Clear();

            return true;
        }

        public void Clear()
        {
            _clonedObject = null;
            if (_graphClone != null)
            {
                _graphClone.Clear();
                _graphClone = null;
            }
        }

        /// <summary>
        /// Climbs the owner chain. An owner that is an IMementoHost with no memento gets one
        /// created from this memento, and the walk continues from it. The walk stops at a non-host,
        /// at a host that already has a memento, or at a null result. For example, for A owned by B
        /// owned by C, where C already has a memento, B gets one and the walk stops at C. The cast
        /// means a host returning another IMemento type throws InvalidCastException.
        /// </summary>
        internal void DistributeToParent(IMementoHost host)
        {
        	IMementoHost parentMementoHost = host.Owner as IMementoHost;
        		
            if (parentMementoHost != null && parentMementoHost.Memento == null)
            {
                ObjectBackupManager parentMemento = (ObjectBackupManager) parentMementoHost.CreateMemento(this);

                if (parentMemento != null)
                {
                    parentMementoHost.Memento = parentMemento;
                    parentMemento.DistributeToParent(parentMementoHost);
                }
            }
        }

        void IMemento.DistributeToParent(IMementoHost host)
        {
            this.DistributeToParent(host);
        }
        
        private void Copy(object originalObject, GraphReference graph)
        {
            if (originalObject == null)
                throw new ArgumentNullException("originalObject");
            _originalObject = originalObject;
            if (graph == null) 
                graph = new GraphReference();
            _graphClone = graph;
            _clonedObject = CloneableManager.DeepCopy(_originalObject, _graphClone);
        }

        /// <summary>
        /// IList is tested before IDictionary, so a type implementing both is restored as a list.
        /// The original is cast to the same interface and must share the clone's shape.
        /// </summary>
        private void Restore(object originalObject, object clonedObject, GraphReference graph)
        {
            Type clonedObjectType = clonedObject.GetType();

            IList clonedList = clonedObject as IList;
            if (clonedList != null)
            {
                RestoreCollection((IList) originalObject, clonedList, graph);
                return;
            }

            IDictionary clonedDictionary = clonedObject as IDictionary;
            if (clonedDictionary != null)
            {
                RestoreDictionary((IDictionary) originalObject, clonedDictionary, graph);
                return;
            }

            RestoreReference(originalObject, clonedObject, graph);
        }
        
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void RestoreReference(object originalObject, object clonedObject, GraphReference graph)
        {
            // The pair is recorded before any member is visited, so a cycle leading back to this
            // clone finds its original and stops. An IDeepRestorable original restores itself and
            // its members are not walked.
            graph.Add(clonedObject, originalObject);

            IDeepRestorable deepRestorable = originalObject as IDeepRestorable;
            if (deepRestorable != null)
            {
                deepRestorable.Restore(clonedObject);
                return;
            }

            InternalRestoreReference(originalObject, clonedObject, graph);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void InternalRestoreReference(object originalObject, object clonedObject, GraphReference graph)
        {
            // Members not flagged IsCloneableOrRestaurable are skipped and keep their current
            // value.
            foreach (IMemberDescriptor member in TypeDescriptorManager.GetInstance(originalObject.GetType()).MemberDescriptors)
            {
                if (!member.IsCloneableOrRestaurable) continue;

                object originalMemberObject = null;
                object clonedMemberObject = member.GetValue(clonedObject);

                // A non-primitive member marked ExternalReferenceAttribute is only mapped back to
                // its original. Because originalMemberObject is then set, no switch case recurses
                // into it.
                bool isExternalReference = member.MemberType != MemberType.Primitive
                    && member.GetCustomAttributes(typeof(ExternalReferenceAttribute), true).Length != 0;

                if (isExternalReference && clonedMemberObject != null)
                {
                    originalMemberObject = GetOriginalObjectFromGraph(clonedMemberObject, GraphClone);
                }

                switch (member.MemberType)
                {
                    case MemberType.Member:
                        // An original already registered in this pass is reused without recursion,
                        // and primitives are left for the plain copy below. Otherwise the copy
                        // graph supplies the original, and the lookup throws NotSupportedException
                        // if the clone is missing.
                        if (originalMemberObject == null
                            && clonedMemberObject != null
                            && !graph.TryGetValue(clonedMemberObject, out originalMemberObject)
                            && !TypeHelper.IsPrimitive(clonedMemberObject.GetType()))
                        {
                            originalMemberObject = GetOriginalObjectFromGraph(clonedMemberObject, GraphClone);
                            if (originalMemberObject != null)
                            {
                                // For a member declared as object, lists are rebuilt and classes
                                // other than string go through Restore. Anything else is only
                                // reassigned below.
                                if (member.TypeFullName.Equals("System.Object"))
                                {
                                    Type originalMemberObjectType = originalMemberObject.GetType();

                                    if (_IListType.IsAssignableFrom(originalMemberObjectType))
                                    {
                                        RestoreCollection((IList) originalMemberObject, (IList) clonedMemberObject, graph);
                                    }
                                    else if (originalMemberObjectType.IsClass && !_stringType.IsAssignableFrom(originalMemberObjectType))
                                    {
                                        Restore(originalMemberObject, clonedMemberObject, graph);
                                    }
                                }
                                else
                                {
                                    RestoreReference(originalMemberObject, clonedMemberObject, graph);
                                }
                            }
                        }

                        break;

                    case MemberType.List:
                        if (originalMemberObject == null
                            && clonedMemberObject != null
                            && !graph.TryGetValue(clonedMemberObject, out originalMemberObject))
                        {
                            originalMemberObject = GetOriginalObjectFromGraph(clonedMemberObject, GraphClone);

                            if (originalMemberObject != null)
                            {
                                RestoreCollection((IList) originalMemberObject, (IList) clonedMemberObject, graph);
                            }
                        }

                        break;

                    case MemberType.Dictionary:
                        if (originalMemberObject == null
                            && clonedMemberObject != null
                            && !graph.TryGetValue(clonedMemberObject, out originalMemberObject))
                        {
                            originalMemberObject = GetOriginalObjectFromGraph(clonedMemberObject, GraphClone);

                            if (originalMemberObject != null)
                            {
                                RestoreDictionary((IDictionary) originalMemberObject, (IDictionary) clonedMemberObject, graph);
                            }
                        }

                        break;
                }

                // Non-primitive members get the original instance back, keeping object identity,
                // while primitives and null clones are written as the clone's value. Every
                // restorable member is set, even when unchanged.
                if (member.MemberType != MemberType.Primitive && originalMemberObject != null)
                {
                    clonedMemberObject = originalMemberObject;
                }

                member.SetValue(originalObject, clonedMemberObject);
            }
        }

        /// <summary>
        /// Empties the original list and refills it in the clone's order. Non-string reference
        /// elements are swapped for their originals, which are restored first if not yet visited.
        /// For example, a clone [5, "a", x'] leaves the original holding [5, "a", x], where x is
        /// the object x' was copied from.
        /// </summary>
        private void RestoreCollection(IList originalList, IList clonedList, GraphReference graph)
        {
            graph.Add(clonedList, originalList);

            originalList.Clear();
            Type originalListType = originalList.GetType();

            for (int i = 0; i < clonedList.Count; i++)
            {
                object elementClone = clonedList[i];

                if (elementClone != null)
                {
                    Type elementType = elementClone.GetType();

                    if (!elementType.IsValueType && elementType != typeof(String))
                    {
                        object elementOriginal;
                        if (!graph.TryGetValue(elementClone, out elementOriginal))
                        {
                            elementOriginal = GetOriginalObjectFromGraph(elementClone, GraphClone);
                            RestoreReference(elementOriginal, elementClone, graph);
                        }

                        elementClone = elementOriginal;
                    }
                }

                // Arrays cannot grow, so IList.Clear only resets their slots, which are then
                // overwritten by index. The original array must be at least as long as the clone.
                if (originalListType.IsArray)
                {
                    originalList[i] = elementClone;
                }
                else
                {
                    originalList.Add(elementClone);
                }
            }
        }

        /// <summary>
        /// Same clear-and-refill as lists, with both keys and values mapped through
        /// GetOriginalValue.
        /// </summary>
        private void RestoreDictionary(IDictionary originalDictionary, IDictionary clonedDictionary, GraphReference graph)
        {
            graph.Add(clonedDictionary, originalDictionary);

            originalDictionary.Clear();

            foreach (DictionaryEntry entry in clonedDictionary)
            {
                object key = GetOriginalValue(entry.Key, graph);
                object entryValue = GetOriginalValue(entry.Value, graph);

                originalDictionary.Add(key, entryValue);
            }
        }

        /// <summary>
        /// Null, value types and strings come back unchanged. Any other reference is replaced by
        /// its original, which Restore brings up to date on first encounter in this pass.
        /// </summary>
        private object GetOriginalValue(object cloneValue, GraphReference graph)
        {
            if (cloneValue != null)
            {
                Type cloneValueType = cloneValue.GetType();

                if (!cloneValueType.IsValueType && !cloneValueType.Equals(typeof(String)))
                {
                    object originalValue;
                    if (!graph.TryGetValue(cloneValue, out originalValue))
                    {
                        originalValue = GetOriginalObjectFromGraph(cloneValue, GraphClone);
                        Restore(originalValue, cloneValue, graph);
                    }

                    cloneValue = originalValue;
                }
            }
            return cloneValue;
        }

		/// <summary>
		/// Throws NotSupportedException naming the clone when the copy graph holds no original for
		/// it. Every non-primitive clone reached during a restore must therefore come from the same
		/// deep copy.
		/// </summary>
		internal static object GetOriginalObjectFromGraph(object clonedObject, GraphReference graph)
        {
            object originalObject;
            if (!graph.TryGetKey(clonedObject, out originalObject))
            {
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unable to retrieve the original object from the clone {0}.", clonedObject));
            }
            return originalObject;
        }
	}
}
