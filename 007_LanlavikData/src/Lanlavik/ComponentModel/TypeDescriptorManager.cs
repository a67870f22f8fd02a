/*
 * Builds and keeps one ITypeDescriptor for each Type. When a TypeDescriptor is created, it walks
 * the type and its base types and records a FieldDescriptor for every instance field, public or
 * not. Property descriptors are added later, either through RegisterDescriptor or on demand
 * through GetOrCreateFastPropertyDescriptor. Within each TypeDescriptor, one lock guards the
 * member list, the name map and the cached array, so lookups and registrations can come from
 * several threads. FieldDescriptor sorts each field into a MemberType and decides whether clones
 * and restores should touch it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Donne la description (une par type, gardée) des membres d'un type : ses champs d'instance,
    /// copiés par les clones et restaurés par les sauvegardes, et les descripteurs de propriétés
    /// enregistrés pour la liaison de données.
    /// </summary>
    public static class TypeDescriptorManager
    {
        /// <summary>
        /// Under contention, GetOrAdd may build more than one TypeDescriptor for the same type.
        /// Only one is stored, and every caller gets that one.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ITypeDescriptor> _descriptors = new ConcurrentDictionary<Type, ITypeDescriptor>();

        /// <summary>Retourne la description du type.</summary>
        public static ITypeDescriptor GetInstance(Type type)
        {
            Requires.NotNull(type, "type");
            return _descriptors.GetOrAdd(type, t => new TypeDescriptor(t));
        }

        private sealed class TypeDescriptor : ITypeDescriptor
        {
            /// <summary>
            /// This lock guards _members, _byName and _snapshot together, so the three always
            /// change as one.
            /// </summary>
            private readonly object _lock = new object();
            private readonly List<IMemberDescriptor> _members = new List<IMemberDescriptor>();
            /// <summary>
            /// Ordinal comparison makes names case-sensitive: "Total" and "total" are separate
            /// entries.
            /// </summary>
            private readonly Dictionary<string, IMemberDescriptor> _byName = new Dictionary<string, IMemberDescriptor>(StringComparer.Ordinal);
            /// <summary>
            /// Stays null until MemberDescriptors is first read. Every registration resets it to
            /// null.
            /// </summary>
            private IMemberDescriptor[] _snapshot;

            internal TypeDescriptor(Type ownerType)
            {
                OwnerType = ownerType;
                // The walk goes from the most derived type towards object and stops before object.
                // DeclaredOnly makes each level list only its own fields, so no field is taken
                // twice. An interface has a null BaseType, so the walk stops after it.
                for (Type type = ownerType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var descriptor = new FieldDescriptor(field);
                        _members.Add(descriptor);
                        // A private field whose name is reused in a base class is kept in _members
                        // both times. The name lookup finds only the first one seen, which is the
                        // derived one. For example, with Derived._id and Base._id,
                        // TryGetDescriptor("_id") returns Derived's field.
                        if (!_byName.ContainsKey(descriptor.Name))
                        {
                            _byName.Add(descriptor.Name, descriptor);
                        }
                    }
                }
            }

            public Type OwnerType { get; private set; }

            public IMemberDescriptor[] MemberDescriptors
            {
                get
                {
                    lock (_lock)
                    {
                        // Between registrations, every caller receives the same array instance.
                        return _snapshot ?? (_snapshot = _members.ToArray());
                    }
                }
            }

            public bool ContainsKey(string name)
            {
                lock (_lock)
                {
                    return _byName.ContainsKey(name);
                }
            }

            public bool TryGetDescriptor<TDescriptor>(string name, out TDescriptor descriptor) where TDescriptor : class
            {
                IMemberDescriptor member;
                lock (_lock)
                {
                    // Only the lookup is done under the lock; the cast happens after it. The
                    // method returns false both when the name is absent and when the entry is of
                    // another kind, such as a field asked for as a FastPropertyDescriptor.
                    _byName.TryGetValue(name, out member);
                }
                descriptor = member as TDescriptor;
                return descriptor != null;
            }

            public void RegisterDescriptor(IMemberDescriptor descriptor)
            {
                Requires.NotNull(descriptor, "descriptor");
                lock (_lock)
                {
                    // A name already in the map, for example a field's, is replaced here. The
                    // earlier entry stays in _members, so MemberDescriptors then lists both.
                    _byName[descriptor.Name] = descriptor;
                    _members.Add(descriptor);
                    _snapshot = null;
                }
            }

            public FastPropertyDescriptor GetOrCreateFastPropertyDescriptor(PropertyInfo property)
            {
                Requires.NotNull(property, "property");
                // Indexers and write-only properties get null, and nothing is recorded for them.
                if (property.GetIndexParameters().Length != 0 || !property.CanRead)
                {
                    return null;
                }
                lock (_lock)
                {
                    IMemberDescriptor existing;
                    // An existing property descriptor is reused. If the name belongs to a field
                    // descriptor instead, a new property descriptor is created and takes over the
                    // name.
                    if (_byName.TryGetValue(property.Name, out existing) && existing is FastPropertyDescriptor)
                    {
                        return (FastPropertyDescriptor)existing;
                    }
                    Func<object, object> getter = component => property.GetValue(component, null);
                    // A setter is built only when the property can be written; otherwise it is
                    // null and the descriptor is read-only.
                    Action<object, object> setter = property.CanWrite ? (Action<object, object>)((component, value) => property.SetValue(component, value, null)) : null;
                    // Descriptors made here have MemberType.None and are marked as not cloneable
                    // or restorable, so copies and restores leave these properties alone.
                    var descriptor = new FastPropertyDescriptor(property, MemberType.None, getter, setter, false);
                    _byName[property.Name] = descriptor;
                    _members.Add(descriptor);
                    _snapshot = null;
                    return descriptor;
                }
            }
        }

        /// <summary>Accès à un champ d'instance.</summary>
        private sealed class FieldDescriptor : IMemberDescriptor
        {
            private readonly FieldInfo _field;

            internal FieldDescriptor(FieldInfo field)
            {
                _field = field;
                Type fieldType = field.FieldType;
                // Les délégués (abonnés aux événements) et les champs non sérialisés ne sont ni copiés ni restaurés.
                IsCloneableOrRestaurable = !typeof(Delegate).IsAssignableFrom(fieldType) && !field.IsNotSerialized;
                // The order of the tests matters. Value types, strings and pointers are checked
                // first, so a struct that implements IList is still Primitive. IDictionary is
                // checked before IList, so a type that implements both counts as Dictionary. For
                // example, a Hashtable field is Dictionary, a List<int> field is List, and a plain
                // object field is Member.
                if (fieldType.IsValueType || fieldType == typeof(string) || fieldType.IsPointer)
                {
                    MemberType = MemberType.Primitive;
                }
                else if (typeof(IDictionary).IsAssignableFrom(fieldType))
                {
                    MemberType = MemberType.Dictionary;
                }
                else if (typeof(IList).IsAssignableFrom(fieldType))
                {
                    MemberType = MemberType.List;
                }
                else
                {
                    MemberType = MemberType.Member;
                }
            }

            public string Name { get { return _field.Name; } }
            public Type ComponentType { get { return _field.DeclaringType; } }
            public string TypeFullName { get { return _field.FieldType.FullName; } }
            public MemberType MemberType { get; private set; }
            public bool IsCloneableOrRestaurable { get; private set; }
            public object GetValue(object component) { return _field.GetValue(component); }
            public void SetValue(object component, object value) { _field.SetValue(component, value); }
            public object[] GetCustomAttributes(Type attributeType, bool inherit) { return _field.GetCustomAttributes(attributeType, inherit); }
        }
    }
}
