using System;
using System.Collections.Generic;
using System.ComponentModel;

using Lanlavik.Data;
using Lanlavik.Data.MetaData;

namespace Lanlavik.Data
{
    /// <summary>
    /// Type descriptor exposing the properties of an editable adapter.
    /// </summary>
    public sealed class EditableTypeDescriptor : CustomTypeDescriptor
    {
        /// <summary>
        /// constructor about one type
        /// </summary>
        /// <param name="objectType">Type</param> 
        public EditableTypeDescriptor(Type objectType) : this(objectType, objectType)
        {
        }
        /// <summary>
        /// constructor with 2 types
        /// </summary>
        /// <param name="wrapperObjectType">type of the wrapper</param>
        /// <param name="wrappedObjectType">type of the wrapped object</param>
        public EditableTypeDescriptor(Type wrapperObjectType, Type wrappedObjectType)
        {
            // The adapter's declared entity type takes priority over wrappedObjectType. The
            // one-argument constructor relies on this when it is given an adapter type.
            Type entityType = EditableAdapterBase.GetEntityType(wrapperObjectType);
            if (entityType != null)
            {
                wrappedObjectType = entityType;
            }
            _context = EditableAdapterMetaDataRepository.GetFor(wrapperObjectType, wrappedObjectType);
        }
        private EditableAdapterMetaData _context;

        private PropertyDescriptorCollection _propertyDescriptorCollection;

        /// <summary>
        /// Returns the property descriptors on the wrapper.
        /// </summary>
        /// <returns>the property descriptors</returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            if (_propertyDescriptorCollection == null)
            {
                // Built once per descriptor on first call. Later changes to
                // PropertyDescriptorsOnWrapper are not reflected.
                _propertyDescriptorCollection = new PropertyDescriptorCollection(_context.PropertyDescriptorsOnWrapper.ToArray());
            }
            return _propertyDescriptorCollection;
        }

        /// <summary>
        /// Returns the collection of properties by specified attribuets.
        /// </summary>
        /// <param name="attributes">attributes</param>
        /// <returns>the property descriptors</returns>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var list = new List<PropertyDescriptor>();
            PropertyDescriptorCollection thePropertyDescriptorCollection = GetProperties();
            foreach (PropertyDescriptor property in thePropertyDescriptorCollection)
            {
                bool isOK = attributes.Length == 0;
                foreach (Attribute theAttribute in attributes)
                {
                    if (property.Attributes.Contains(theAttribute))
                    {
                        isOK = true;
                        break;
                    }
                }
                if (isOK)
                {
                    list.Add(property);
                }
            }
            // A new collection is built on every call; only the unfiltered one is cached.
            return new PropertyDescriptorCollection(list.ToArray());
        }

   
    }
}
