/*
 * Builds and caches metadata for editable adapters in a static two-level dictionary (wrapper type,
 * then wrapped type) guarded by one lock. The first GetFor for a pair reflects over the wrapper's
 * properties, then the wrapped type's properties, registering descriptors, accessors and
 * notification options. It then reads DependOn, DependOnUICulture and ViewFrom attributes and
 * static InputPropertyDescriptorBase fields. Later calls return the cached instance. The
 * single-type GetFor registers only the type's own properties under the same cache. In DEBUG
 * builds, DependOn paths are walked segment by segment to validate them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Lanlavik.ComponentModel;
using Lanlavik.Data.PropertyDescription;
using Lanlavik.Data.Totalization;

namespace Lanlavik.Data.MetaData
{
    internal static class EditableAdapterMetaDataRepository
    {
        /// <summary>
        /// The outer key is the wrapper type and the inner key is the wrapped type. Entries are
        /// only ever added, never removed.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<Type, EditableAdapterMetaData>> _contexts = new Dictionary<Type, Dictionary<Type, EditableAdapterMetaData>>();
        /// <summary>
        /// The lock is held for the whole lookup and build, so concurrent callers wait and each
        /// pair is normally built once.
        /// </summary>
        private static readonly object _contextsLock = new object();

        #region Public Method(s)

        /// <summary>
        /// Passes a null wrapper object and a null plug-in, so the DEBUG DependOn check resolves
        /// property types by plain reflection.
        /// </summary>
        public static EditableAdapterMetaData GetFor(Type wrapperObjectType, Type wrappedObjectType)
        {
            return GetFor(null, wrapperObjectType, wrappedObjectType, null);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="wrapperObject"),
         SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "typeMetaDataRepositoryPlugIn")]
        public static EditableAdapterMetaData GetFor(EditableAdapterBase wrapperObject, Type wrapperObjectType, Type wrappedObjectType, TypeMetaDataRepositoryComplementary typeMetaDataRepositoryPlugIn)
        {
            lock (_contextsLock)
            {
                EditableAdapterMetaData editableAdapterMetaData;
                // TryGetMetadata creates and registers the inner dictionary when the wrapper type
                // is new, so c is never null here.
                Dictionary<Type, EditableAdapterMetaData> c = TryGetMetadata(wrapperObjectType, wrappedObjectType, out editableAdapterMetaData);
                if (editableAdapterMetaData != null)
                {
                    return editableAdapterMetaData;
                }

                editableAdapterMetaData = new EditableAdapterMetaData(wrapperObjectType, wrappedObjectType);

                // Wrapper properties are registered first; the returned names decide which wrapped
                // properties still need accessors.
                var wrapperObjectProperties = ReferenceWrapperObjectProperties(wrapperObjectType, editableAdapterMetaData);
                foreach (PropertyInfo pi in wrappedObjectType.GetProperties())
                {
                    // Keeps the first PropertyInfo found for a name, so a repeated name from
                    // GetProperties does not throw on Add.
                    if (!editableAdapterMetaData.WrappedProperties.ContainsKey(pi.Name))
                    {
                        editableAdapterMetaData.WrappedProperties.Add(pi.Name, pi);
                    }
                    editableAdapterMetaData.CreatePropertyDescriptorOnWrapped(pi);
                    //*** Create FastPropertyDescriptor/FieldAccessor uniquement sur le wrapped pour les properties qui n'existent pas sur le wrapper
                    if (!wrapperObjectProperties.Contains(pi.Name))
                    {
                        CreateWrappedObjectPropertyAccessor(editableAdapterMetaData, pi);
                        var notifyPropertyChangedOptionsAttribute = Array.Find(pi.GetCustomAttributes(true), a=> a is NotifyPropertyChangedOptionsAttribute) as NotifyPropertyChangedOptionsAttribute;
                        // Without a NotifyPropertyChangedOptionsAttribute, both automatic raising
                        // and notify-depend-on default to true.
                        editableAdapterMetaData.RegisterPropertyForNotifications(pi, notifyPropertyChangedOptionsAttribute == null || notifyPropertyChangedOptionsAttribute.IsAutomaticRaise, notifyPropertyChangedOptionsAttribute == null || notifyPropertyChangedOptionsAttribute.IsNotifyDependOn);
                    }
                }

                // The entry is cached before the DependOn, ViewFrom and static-field steps. The
                // lock is reentrant, so a nested GetFor on the same thread during those steps gets
                // this partly filled instance.
                c.Add(wrappedObjectType, editableAdapterMetaData);

                foreach (PropertyInfo pi in wrapperObjectType.GetProperties())
                {                    
                    // For each DependOn, pi is recorded in AllDependOn and added to the collection
                    // returned for the named source property. This lets a change to that source be
                    // mapped back to pi.
                    foreach (DependOnAttribute dependOn in (DependOnAttribute[])pi.GetCustomAttributes(typeof(DependOnAttribute), true))
                    {
                        CheckDependOn(wrapperObject, wrapperObjectType, editableAdapterMetaData, dependOn, typeMetaDataRepositoryPlugIn);
                        editableAdapterMetaData.AllDependOn.Add(pi);
                        editableAdapterMetaData.AllPropertiesDependOn(dependOn.PropertyName).Add(pi);                        
                    }

                    foreach (DependOnUICultureAttribute dependOnUICulture in (DependOnUICultureAttribute[])pi.GetCustomAttributes(typeof(DependOnUICultureAttribute), true))
                    {
                        // Each name is stored once, even when a property carries several
                        // attributes.
                        if (!editableAdapterMetaData.AllDependOnUICulture.Contains(pi.Name))
                        {
                            editableAdapterMetaData.AllDependOnUICulture.Add(pi.Name);
                        }
                    }

                    foreach (ViewFromAttribute viewFrom in (ViewFromAttribute[])pi.GetCustomAttributes(typeof(ViewFromAttribute), true))
                    {
                        // Looks up the wrapped property that has the same name as the wrapper
                        // property. CheckDependOnPropertyType is Conditional, so its arguments are
                        // evaluated only in DEBUG. A missing wrapped property therefore throws on
                        // PropertyType there, but adds null to AllPropertiesViewFrom in other
                        // builds.
                        PropertyInfo propertyDestination = wrappedObjectType.GetProperty(pi.Name);
                        CheckDependOnPropertyType(wrapperObjectType, viewFrom, propertyDestination.PropertyType);
                        editableAdapterMetaData.AllPropertiesViewFrom.Add(propertyDestination);
                    }
                }

                // Interfaces are skipped because an interface's BaseType is null, and the loop
                // would never reach object.
                var t = wrapperObjectType;
                if (!t.IsInterface)
                {
                    for (; t != typeof(object); t = t.BaseType)
                    {
                        // Static GetFields without FlattenHierarchy returns only the fields
                        // declared on t, which is why each class up to object is walked. GetValue
                        // also triggers the type's static initialization.
                        foreach (FieldInfo fieldInfo in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            if (typeof(InputPropertyDescriptorBase).IsAssignableFrom(fieldInfo.FieldType))
                            {
                                var propertDescriptor = (InputPropertyDescriptorBase)fieldInfo.GetValue(null);
                                editableAdapterMetaData.RegisterInputPropertyDescriptor(propertDescriptor.Name, propertDescriptor);
                            }
                        }
                    }
                }

                return editableAdapterMetaData;
            }
        }

        /// <summary>
        /// Compiled calls exist only in DEBUG builds. Walks a dotted DependOn path and throws
        /// KeyNotFoundException only when a total-type segment is not the last one. It stops
        /// silently at the first segment it cannot resolve.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckDependOn(EditableAdapterBase wrapperObject, Type wrapperObjectType, EditableAdapterMetaData editableAdapterMetaData, DependOnAttribute dependOn, TypeMetaDataRepositoryComplementary typeMetaDataRepositoryPlugIn)
        {
            // Skipped when the global switch is off or when running in design mode.
            if (!TypeMetaDataRepositoryGEDOption.CanLaunchCheckDependOn)
            {                
                return;
            }

            if (Lanlavik.ComponentModel.DesignModeHelper.IsInDesignMode)
            {
                return;
            }

            string propertyName = dependOn.PropertyName;            

            if (!editableAdapterMetaData.VerifyDependOn(propertyName))
            {
                // Redressage si DependOn n'est pas trouvé + remplacemnent *. par this pour que l'on puisse également remonter des propriétés dans les listes fonctionnelles
                propertyName = propertyName.Replace(ListViewBase.DependOnAnyItems, ListViewBase.DependOnCurrentItem);
                
                // For Order.Customer.Name, the metadata's GetPropertyInfoByName resolves Order.
                // Then Customer is looked up on Order's type, and Name on Customer's type.
                var propertyNameSplited = propertyName.Split('.');
                var propertyInfo = editableAdapterMetaData.GetPropertyInfoByName(propertyNameSplited[0]);
                if (propertyInfo != null)
                {
                    Type propertyInfoType = null;
                    if (propertyNameSplited.Length > 1)
                    {
                        // Seeds propertyInfoType with the first segment's type. Before each
                        // lookup, that variable holds the type of the previous segment.
                        DependOnGetPropertyType(propertyInfo, typeMetaDataRepositoryPlugIn, ref propertyInfoType);
                        for (var i = 1; i < propertyNameSplited.Length; i++)
                        {
                            var name = propertyNameSplited[i];
                            // The previous segment's type is checked here. For Totals.Amount,
                            // where Totals is a DataTotalBase, i=1 is the last index and the loop
                            // stops. Totals.Amount.Value throws because i=1 is not the last index.
                            if (propertyInfoType.Equals(typeof(DataTotalBase)) || propertyInfoType.IsSubclassOf(typeof(DataTotalBase)))
                            {
                                // Totaux
                                // (Verfication pour les totaux supprimée à cause des totaux dynamiques)
                                if (i != propertyNameSplited.Length - 1)
                                {
                                    throw new KeyNotFoundException(string.Format(CultureInfo.CurrentCulture, "The attribut DependOn {0} is invalid on type {1}", propertyName, wrapperObjectType));
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (typeMetaDataRepositoryPlugIn == null)
                                {
                                    // Type.GetProperty on an interface does not search inherited
                                    // interfaces, so on a miss each interface returned by
                                    // GetInterfaces is tried in turn.
                                    propertyInfo = propertyInfoType.GetProperty(name);
                                    if (propertyInfo == null)
                                    {
                                        if (propertyInfoType.IsInterface)
                                        {
                                            var parentTypes = propertyInfoType.GetInterfaces();                                    
                                            foreach (var parentType in parentTypes)
                                            {
                                                propertyInfo = parentType.GetProperty(name);
                                                if (propertyInfo != null)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else if (propertyInfoType.Name.StartsWith("EntityViewBase", StringComparison.Ordinal)  && propertyInfoType.IsGenericType)
                                        {
                                            propertyInfo = propertyInfoType.GetGenericArguments()[0].GetProperty(name);
                                        }
                                    }
                                }
                                else
                                {
                                    // With a plug-in, the lookup is left entirely to the plug-in.
                                    propertyInfo = typeMetaDataRepositoryPlugIn.GetPropertyInfo(propertyInfoType, name);
                                }

                                if (propertyInfo == null)
                                {
                                    // On n'a pas trouvé la property on arrête ici et on ne vérifie pas
                                    break;
                                }

                                DependOnGetPropertyType(propertyInfo, typeMetaDataRepositoryPlugIn, ref propertyInfoType);
                            }
                        }
                    }
                }
            }
        }

        [Conditional("DEBUG")]
        private static void CheckDependOnPropertyType(Type wrapperObjectType, Attribute dependOn, Type propertyType)
        {
        }

        /// <summary>
        /// Conditional methods must return void, so the type comes back through the ref parameter.
        /// Outside DEBUG the call disappears and the variable keeps its previous value.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DependOnGetPropertyType(PropertyInfo propertyInfo, TypeMetaDataRepositoryComplementary typeMetaDataRepositoryPlugIn, ref Type propertyType)
        {
            if (typeMetaDataRepositoryPlugIn == null)
            {
                propertyType = propertyInfo.PropertyType;
            }
            else
            {
                propertyType = typeMetaDataRepositoryPlugIn.GetPropertyType(propertyInfo);
            }
        }

        /// <summary>
        /// Treats objectType as both wrapper and wrapped type and registers only its own
        /// properties: no wrapped accessors, DependOn data or static descriptors. Because this
        /// shares the (objectType, objectType) cache slot with the two-type GetFor, whichever call
        /// comes first decides what that slot holds.
        /// </summary>
        public static EditableAdapterMetaData GetFor(Type objectType)
        {
            lock (_contextsLock)
            {
                EditableAdapterMetaData editableAdapterMetaData;
                Dictionary<Type, EditableAdapterMetaData> c = TryGetMetadata(objectType, out editableAdapterMetaData);
                if (editableAdapterMetaData != null)
                {
                    return editableAdapterMetaData;
                }

                editableAdapterMetaData = new EditableAdapterMetaData(objectType, objectType);

                ReferenceWrapperObjectProperties(objectType, editableAdapterMetaData);

                c.Add(objectType, editableAdapterMetaData);

                return editableAdapterMetaData;
            }
        }

        #endregion

        #region Private Method(s)

        private static Dictionary<Type, EditableAdapterMetaData> TryGetMetadata(Type objectType, out EditableAdapterMetaData editableAdapterMetaData)
        {
            return TryGetMetadata(objectType, objectType, out editableAdapterMetaData);
        }

        /// <summary>
        /// Mutates _contexts when the wrapper type is new, so it must be called while _contextsLock
        /// is held.
        /// </summary>
        private static Dictionary<Type, EditableAdapterMetaData> TryGetMetadata(Type wrapperObjectType, Type wrappedObjectType, out EditableAdapterMetaData editableAdapterMetaData)
        {
            Dictionary<Type, EditableAdapterMetaData> metadataByWrapperObjectTypeByObjectType;
            if (!_contexts.TryGetValue(wrapperObjectType, out metadataByWrapperObjectTypeByObjectType))
            {
                editableAdapterMetaData = null;

                metadataByWrapperObjectTypeByObjectType = new Dictionary<Type, EditableAdapterMetaData>();

                _contexts.Add(wrapperObjectType, metadataByWrapperObjectTypeByObjectType);

                return metadataByWrapperObjectTypeByObjectType;
            }

            metadataByWrapperObjectTypeByObjectType.TryGetValue(wrappedObjectType, out editableAdapterMetaData);

            return metadataByWrapperObjectTypeByObjectType;
        }

        /// <summary>
        /// Registers every visible property of objectType on the metadata and returns their names.
        /// A property marked Browsable(false) is skipped entirely and is not returned.
        /// </summary>
        private static List<string> ReferenceWrapperObjectProperties(Type objectType, EditableAdapterMetaData result)
        {
            var properties = new List<string>();
            foreach (PropertyInfo pi in objectType.GetProperties())
            {                
                // Only indexers named Item are skipped; a plain property called Item is still
                // registered.
                if (!pi.Name.Equals("Item") || pi.GetIndexParameters().Length == 0)
                {
                    object[] attributes = pi.GetCustomAttributes(true);
                    var browsableAttribute = attributes.Any(a => a is System.ComponentModel.BrowsableAttribute && !((System.ComponentModel.BrowsableAttribute)a).Browsable);
                    if (!browsableAttribute)
                    {
                        if (!result.WrapperProperties.ContainsKey(pi.Name))
                        {
                            result.WrapperProperties.Add(pi.Name, pi);
                        }

                        result.CreatePropertyDescriptorOnWrapper(pi);

                        var notifyPropertyChangedOptionsAttribute = Array.Find(attributes, a => a is NotifyPropertyChangedOptionsAttribute) as NotifyPropertyChangedOptionsAttribute;
                        result.RegisterPropertyForNotifications(pi, notifyPropertyChangedOptionsAttribute == null || notifyPropertyChangedOptionsAttribute.IsAutomaticRaise, notifyPropertyChangedOptionsAttribute == null || notifyPropertyChangedOptionsAttribute.IsNotifyDependOn);
                        properties.Add(pi.Name);
                    }
                }
            }

            return properties;
        }

        private static FastPropertyDescriptor CreateWrappedObjectPropertyAccessor(EditableAdapterMetaData context, PropertyInfo property)
        {
            // Both accessors go through the adapter instance's IEditableAdapter ReadProperty and
            // WriteProperty. A read-only property gets a null setter. The descriptor is registered
            // on the wrapper side, so wrapped-only properties are exposed through the wrapper.
            Func<object, object> getter = o => ((IEditableAdapter)o).ReadProperty(property);
            Action<object, object> setter = property.CanWrite ? (Action<object, object>)((o, v) => ((IEditableAdapter)o).WriteProperty(property, v)) : null;
            var descriptor = new FastPropertyDescriptor(property, MemberType.WrappedProperty, getter, setter, false);
            context.RegisterFastPropertyDescriptorOnWrapper(descriptor);
            return descriptor;
        }

        #endregion
    }
}
