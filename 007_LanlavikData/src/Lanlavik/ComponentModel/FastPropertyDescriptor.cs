/*
 * A PropertyDescriptor whose reads and writes go through delegates given at construction, while
 * its name, type and attributes come from the PropertyInfo. It also implements IMemberDescriptor,
 * so it can sit in a type's member list beside field descriptors. TypeDescriptorManager creates
 * these with getters and setters that call the PropertyInfo. Whether the property is read-only
 * depends only on whether a setter delegate was supplied.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Descripteur de propriété qui lit et écrit par des délégués donnés.
    /// </summary>
    public class FastPropertyDescriptor : PropertyDescriptor, IMemberDescriptor
    {
        private readonly Func<object, object> _getter;
        private readonly Action<object, object> _setter;

        /// <summary>Initialise le descripteur ; un accesseur d'écriture nul rend la propriété en lecture seule.</summary>
        public FastPropertyDescriptor(PropertyInfo propertyInfo, MemberType memberType, Func<object, object> getter, Action<object, object> setter, bool isCloneableOrRestaurable)
            : base(propertyInfo.Name, (Attribute[])propertyInfo.GetCustomAttributes(typeof(Attribute), true))
        {
            // Only the getter is required; a null setter is allowed and makes the descriptor
            // read-only. A null propertyInfo fails earlier, in the base constructor call, which
            // reads its Name first.
            Requires.NotNull(getter, "getter");
            PropertyInfo = propertyInfo;
            MemberType = memberType;
            _getter = getter;
            _setter = setter;
            // The flag is stored exactly as given; the descriptor never works it out from the
            // property.
            IsCloneableOrRestaurable = isCloneableOrRestaurable;
        }

        /// <summary>La propriété décrite.</summary>
        public PropertyInfo PropertyInfo { get; private set; }

        public MemberType MemberType { get; private set; }

        public bool IsCloneableOrRestaurable { get; private set; }

        public string TypeFullName
        {
            get { return PropertyInfo.PropertyType.FullName; }
        }

        public override Type ComponentType
        {
            get { return PropertyInfo.DeclaringType; }
        }

        public override bool IsReadOnly
        {
            get { return _setter == null; }
        }

        public override Type PropertyType
        {
            get { return PropertyInfo.PropertyType; }
        }

        /// <summary>
        /// Reset is not supported: CanResetValue is always false and ResetValue does nothing.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return _getter(component);
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            if (_setter == null)
            {
                // Writing through a descriptor built without a setter throws, with the property
                // name in the message.
                throw new NotSupportedException("The property " + Name + " is read-only.");
            }
            _setter(component, value);
            // ValueChanged handlers added for this component run only after the setter has
            // returned. If the setter throws, they are not called.
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// Always false, so the value is never reported as needing to be saved.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Attributes are read again from the PropertyInfo on each call, not taken from the array
        /// passed to the base constructor.
        /// </summary>
        public object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            return PropertyInfo.GetCustomAttributes(attributeType, inherit);
        }
    }
}
