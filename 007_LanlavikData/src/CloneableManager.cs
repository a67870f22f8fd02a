/*
 * Deep-copies object graphs: lists, arrays, dictionaries, and objects whose member descriptors are
 * marked cloneable or restorable. The public DeepCopy overloads either build a new copy or fill a
 * destination the caller supplies. Both paths go through the internal DeepCopy, which picks a
 * strategy by the kind of source, and through Copy, CopyCollection and CopyDictionary, which call
 * back into it. A GraphReference maps each source already visited to its copy, so shared
 * references stay shared and cycles end. Types implementing IDeepCloneable clone themselves, and
 * ICloneable types can get adapters registered per exact type. PartialCopyForMemento sets a static
 * root so that, during the copy, objects and non-array lists other than that root are reused by
 * reference unless they clone themselves or have an adapter.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using Lanlavik;
using Lanlavik.ComponentModel;

#endregion

namespace Lanlavik.Data
{
    public static class CloneableManager
    {
        /// <summary>
        /// Root of the running memento copy, set only for the duration of PartialCopyForMemento and
        /// null otherwise; while it is set, DeepCopy and CopyCollection compare each object or list
        /// with it through Equals to decide whether to share it instead of cloning it.
        /// </summary>
        static private object _copyPartialSource;

        /// <summary>
        /// Adapters keyed by the exact type given at registration; DeepCopy looks them up by
        /// source.GetType(), so a derived type does not match the adapter of its base type.
        /// </summary>
        static private Dictionary<Type, ICloneableToDeepCloneableAdapter> adapters = new Dictionary<Type, ICloneableToDeepCloneableAdapter>();

        #region DeepCopy

        /// <summary>
        /// Fait une copie complète des propriétés cloneables ou restaurables du paramètre source et retourne cette copie
        /// </summary>
        static public TEntity DeepCopy<TEntity>(TEntity source)
            where TEntity : class
        {
            return DeepCopy<TEntity>(source, null);
        }

        /// <summary>
        /// Fait une copie complète des propriétés cloneables ou restaurables du paramètre source et retourne cette copie 
        /// selon les règles du paramètre filterFonction
        /// </summary>
        /// <param name="filterFonction">Exemple : x => !(x.TypeOwner == typeof(MaClassASaute) && x.TypeName == "NomPropertyASauter")</param>
        static public TEntity DeepCopy<TEntity>(TEntity source, Func<CloneableManagerFilterParameter, bool> filterFonction) 
            where TEntity : class
        {
            if (source == null) 
                return null;

            // A fresh graph per call, so copies made by separate calls never share objects.
            return (TEntity)DeepCopy(source, new GraphReference(), filterFonction);
        }

        /// <summary>
        /// Fait une copie complète des propriétés cloneables ou restaurables de la source vers la destination et retourne la destination
        /// </summary>
        static public object DeepCopy(object source, object destination)
        {
            return DeepCopy(source, destination, null);
        }

        /// <summary>
        /// Fait une copie complète des propriétés cloneables ou restaurables de la source vers la destination selon les règles du paramètre filterFonction
        /// </summary>
        /// <param name="filterFonction">Exemple : x => !(x.TypeOwner == typeof(MaClassASaute) && x.TypeName == "NomPropertyASauter")</param>
        static public object DeepCopy(object source, object destination, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            IList sourceList = source as IList;
            if (sourceList != null)
            {
                IList destinationList = destination as IList;

                // on vide la destination avant la copie pour ne pas avoir de problème d'ajout unique
                destinationList.Clear();

                CopyCollection(sourceList, 
                               destinationList, 
                               new GraphReference(), /* passage d'un nouveau graph, 
                                                        pour éviter les pb référence des objets identiques  */
                               filterFonction);
            }

            IDictionary sourceDictionary = source as IDictionary;
            if (sourceDictionary != null)
            {
                IDictionary destinationDictionary = destination as IDictionary;
                // As in the list branch, the destination is cleared first so existing keys do not
                // make Add throw.
                destinationDictionary.Clear();

                CopyDictionary(sourceDictionary, 
                               destinationDictionary, 
                               new GraphReference(), 
                               filterFonction);
            }

            // Runs for every source that is not a dictionary, lists included, so a list's own
            // cloneable members are copied after its elements; this step uses a new graph separate
            // from the one used for the elements.
            if (sourceDictionary == null)
            {
                // For a value or a string, the destination argument is replaced by the source
                // itself, and that same reference is returned.
                if (TypeHelper.IsValueOrString(source.GetType()))
                    destination = source;

                GraphReference graph = new GraphReference();
                // Registering the root pair first makes any member that points back at source
                // resolve to destination instead of recursing.
                graph.Add(source, destination);

                // on fait une copie des propriétés du destinataire avec les valeurs de objet source
                Copy(source, destination, graph, filterFonction);
            }

            return destination;
        }

        #endregion

        #region Reglages

        static public void RegisterCloneManager<T>(CloneableToDeepCloneableAdapter<T> adapter)
            where T : ICloneable
        {
            Type t = typeof(T);
            // Only the first adapter registered for a type is kept; later calls for the same type
            // are ignored without error.
            if (!adapters.ContainsKey(t))
                adapters.Add(t, adapter);
        }

        #endregion

        #region Internal Methods

        static internal object PartialCopyForMemento(object source)
        {
            // The root is set before the copy and cleared in finally, so it never outlives the
            // call, even when the copy throws. Example: for a root R whose property refers to
            // object Y and whose collection property holds list L, the result is a new R' that
            // refers to the same Y and L as R.
            _copyPartialSource = source;
            try
            {
                // This resolves to the generic overload, which returns null for a null source
                // without building a graph.
                return DeepCopy(source);
            }
            finally 
            {
                _copyPartialSource = null;
            }
        }

        static internal object DeepCopy(object source, GraphReference graph)
        {
            return DeepCopy(source, graph, null);
        }

        static internal object DeepCopy(object source, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            object clone;
            // Checking the graph first means an object reached twice, or through a cycle, maps to
            // the single copy made on its first visit.
            if (graph.TryGetValue(source, out clone))
                return clone;

            // Lists and dictionaries are handled before the self-cloning and adapter checks, so a
            // collection implementing IDeepCloneable is still copied by CopyCollection or
            // CopyDictionary.
            IList list = source as IList;
            if (list != null)
                return CopyCollection(list, graph, filterFonction);

            IDictionary dictionary = source as IDictionary;
            if (dictionary != null)
                return CopyDictionary(dictionary, graph, filterFonction);


            Type sourceType = source.GetType();

            if (source is IDeepCloneable)
            {
                // The clone that IDeepCloneable returns is recorded in the graph, but its members
                // are not walked here.
                clone = (source as IDeepCloneable).Clone();
                graph.Add(source, clone);
                return clone;
            }


            ICloneableToDeepCloneableAdapter adapter;
            if (adapters.TryGetValue(sourceType, out adapter))
            {
                clone = adapter.Clone(source);
                graph.Add(source, clone);
                return clone;
            }

            //si c'est une copie (enregistré Memento) il ne faut pas copier les objets racines (et ses propriétés) qui peuvent être souvent de grandes tailles
            if (_copyPartialSource != null && !Equals(_copyPartialSource, source))
            {
                // The shared object is recorded in the graph as mapping to itself, so later visits
                // return the same reference.
                clone = source;

                graph.Add(source, clone);
                return clone;
            }


            // This needs a public parameterless constructor on the source type, and the instance
            // is registered before its members are copied. Example: A's property refers to B and
            // B's refers back to A; A' is created and registered, Copy reaches B and creates and
            // registers B', and B's back reference finds A in the graph and gets A'.
            clone = Activator.CreateInstance(sourceType);
            graph.Add(source, clone);

            Copy(source, clone, graph, filterFonction);

            return clone;
        }

        #endregion

        #region Private Methods

        static private bool IsMemberFiltered(IMemberDescriptor memberDescriptor, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            if (filterFonction != null)
            {
                CloneableManagerFilterParameter currentFilterParameter = new CloneableManagerFilterParameter(memberDescriptor.ComponentType, memberDescriptor.Name);

                // The filter returns true for members to keep, so a false result skips the member;
                // with no filter, every member is kept.
                return !filterFonction(currentFilterParameter);
            }
            return false;
        }

        static private void Copy(object source, object destination, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            // Only members flagged cloneable or restorable that pass the filter are read from
            // source and written to destination; every other destination member keeps its current
            // value.
            foreach (IMemberDescriptor memberDescriptor in TypeDescriptorManager.GetInstance(source.GetType()).MemberDescriptors)
            {
                if (memberDescriptor.IsCloneableOrRestaurable && !IsMemberFiltered(memberDescriptor, filterFonction))
                {
                    object value = memberDescriptor.GetValue(source);
                    switch (memberDescriptor.MemberType)
                    {
                        case MemberType.CloneablePrimitive:
                            // Null values and primitive-typed values are assigned as they are; any
                            // other value is replaced by its copy from the graph or by a new deep
                            // copy.
                            if (value != null && !TypeHelper.IsPrimitive(value.GetType()))
                            {
                                object valueClone;
                                if (!graph.TryGetValue(value, out valueClone))
                                    valueClone = DeepCopy(value, graph, filterFonction);
                                value = valueClone;
                            }
                            break;

                        case MemberType.CloneableCollection:
                            if (value != null)
                            {
                                object valueClone;
                                // Collection and dictionary members go straight to CopyCollection
                                // or CopyDictionary, which do no graph check of their own, so this
                                // lookup keeps a list shared by two members copied only once.
                                if (!graph.TryGetValue(value, out valueClone))
                                    valueClone = CopyCollection((IList)value, graph, filterFonction);
                                value = valueClone;
                            }
                            break;

                        case MemberType.CloneableDictionnary:
                            if (value != null)
                            {
                                object valueClone;
                                if (!graph.TryGetValue(value, out valueClone))
                                    valueClone = CopyDictionary((IDictionary)value, graph, filterFonction);
                                value = valueClone;
                            }
                            break;

                        // The value is read and written back unchanged, so the destination gets
                        // the same reference as the source.
                        case MemberType.Unapplicable:
                            break;

                        default:
                            // Any other member kind stops the copy with NotImplementedException.
                            throw new NotImplementedException();
                    }

                    memberDescriptor.SetValue(destination, value);
                }
            }
        }

        static private IList CopyCollection(IList sourceList, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            /* Gestion des List<> et arrays */
            Type sourceType = sourceList.GetType();

            IList destinationList;
            if (sourceType.IsArray)
            {
                Type elementType = sourceType.GetElementType();
                // Arrays get a new array with the same element type and length, filled later by
                // index; for example, a source int[3] gives a new int[3].
                destinationList = Array.CreateInstance(elementType, sourceList.Count);
            }
            else
            {
                //si c'est une copie (enregistré Memento) il ne faut pas copier les objets racines (et ses propriétés) qui peuvent être souvent de grandes tailles
                if (_copyPartialSource != null && !Equals(_copyPartialSource, sourceList))
                {
                    destinationList = sourceList;

                    graph.Add(sourceList, destinationList);
                    return destinationList;
                }

                // Other lists are created through the parameterless constructor of the source type
                // and start empty, so the elements can be appended.
                destinationList = (IList)Activator.CreateInstance(sourceType);
            }

            CopyCollection(sourceList, destinationList, graph, filterFonction);

            return destinationList;
        }

        static private void CopyCollection(IList sourceList, IList destinationList, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            // The list is registered before its elements, so an element that refers back to this
            // list gets the destination list.
            graph.Add(sourceList, destinationList);

            Type destinationListType = destinationList.GetType();

            for (int i = 0; i < sourceList.Count; i++)
            {
                object value = sourceList[i];
                // Values and strings are stored as they are; other non-null elements are replaced
                // by their copies.
                if (value != null && !TypeHelper.IsValueOrString(value.GetType()))
                {
                    object valueClone;
                    if (!graph.TryGetValue(value, out valueClone))
                        valueClone = DeepCopy(value, graph, filterFonction);

                    value = valueClone;
                }

                //si c'est une copie (enregistré Memento) il ne faut pas copier les objets racines (et ses propriétés) qui peuvent être souvent de grandes tailles
                if (_copyPartialSource == null || Equals(_copyPartialSource, sourceList) || destinationListType.IsArray)
                {
                    // Arrays are filled by index because their length is fixed, while lists are
                    // appended to, which relies on the destination starting empty. The condition
                    // above stores elements only when no memento copy is running, the list is the
                    // memento root, or the destination is an array; otherwise the elements are
                    // still copied but none is stored.
                    if (destinationListType.IsArray)
                        destinationList[i] = value;
                    else
                        destinationList.Add(value);
                }
            }
        }

        static private IDictionary CopyDictionary(IDictionary sourceDictionary, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            // The new dictionary comes from the parameterless constructor of the source type, so
            // it starts empty.
            IDictionary destinationDictionary = (IDictionary)Activator.CreateInstance(sourceDictionary.GetType());
            CopyDictionary(sourceDictionary, destinationDictionary, graph, filterFonction);
            return destinationDictionary;
        }

        static private void CopyDictionary(IDictionary sourceDictionary, IDictionary destinationDictionary, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            // The dictionary is registered before its entries, so an entry that refers back to it
            // gets the destination.
            graph.Add(sourceDictionary, destinationDictionary);

            foreach (DictionaryEntry entry in sourceDictionary)
            {
                // Keys are deep-copied just like values, and Add throws if a copied key is already
                // present, which is why the public overload clears the destination first.
                object key = GetCopyValue(entry.Key, graph, filterFonction);
                object value = GetCopyValue(entry.Value, graph, filterFonction);

                destinationDictionary.Add(key, value);
            }
        }

        static private object GetCopyValue(object value, GraphReference graph, Func<CloneableManagerFilterParameter, bool> filterFonction)
        {
            // Used for both keys and values: nulls, values and strings pass through, while other
            // objects come from the graph or from a new deep copy.
            if (value != null && !TypeHelper.IsValueOrString(value.GetType()))
            {
                object valueClone;
                if (!graph.TryGetValue(value, out valueClone))
                    valueClone = DeepCopy(value, graph, filterFonction);
                value = valueClone;
            }
            return value;
        }
        #endregion
    }
}
