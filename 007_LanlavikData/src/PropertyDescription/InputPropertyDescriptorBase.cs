/*
 * Holds an input property's name, value type and owning type, set once in the constructor and read
 * back through getters; derived classes supply anything more.
 */
using System;

namespace Lanlavik.Data.PropertyDescription
{
    public abstract class InputPropertyDescriptorBase : IInputPropertyDescriptor
    {
        private readonly string _name;
        private readonly Type _propertyType;
        private readonly Type _ownerType;

        /// <summary>
        /// No argument checks are made, so nulls are stored as given.
        /// </summary>
        public InputPropertyDescriptorBase(Type ownerType, string name, Type propertyType)
        {
            _name = name;
            _propertyType = propertyType;
            _ownerType = ownerType;
        }

        public string Name
        {
            get { return _name; }
        }

        public Type PropertyType
        {
            get { return _propertyType; }
        }

        public Type OwnerType
        {
            get { return _ownerType; }
        }
    }
}
