/*
 * Exposes a property of a data browser as a property descriptor whose components are row indexes.
 * Reading a value moves the browser to that row, then reads the property from the browser by
 * reflection. The PropertyInfo is looked up by name on the owner's runtime type, and GetProperty
 * yields null when there is no public property of that name.
 */
using System.Reflection;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data.Codebase
{
    public class PropertyDescriptorOnDataBrowserProperty : PropertyDescriptorDataBrowser
    {
        private readonly string _propertyNameOnOwner;

        public PropertyDescriptorOnDataBrowserProperty(IDataBrowser owner, string propertyNameOnOwner)
            : base(owner, propertyNameOnOwner)
        {
            _propertyNameOnOwner = propertyNameOnOwner;
        }

        PropertyInfo _propertyInfoOnOwner;

        protected override void InitializeInternal()
        {
            _propertyInfoOnOwner = Owner.GetType().GetProperty(_propertyNameOnOwner);
        }

        public override object GetValue(object component)
        {
            Initialize();
            // The component must be a boxed int row index; any other value throws
            // InvalidCastException.
            Owner.GotoRow((int)component);
            return _propertyInfoOnOwner.GetValue(Owner, null);
        }

        public override System.Type PropertyType
        {
            get
            {
                Initialize();
                return _propertyInfoOnOwner.PropertyType;
            }
        }
    }
}
