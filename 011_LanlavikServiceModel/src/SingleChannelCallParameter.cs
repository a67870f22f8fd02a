using System;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Represents a parameter used for single channel call.
    /// </summary>
    [DataContract]
    public class SingleChannelCallParameter
    {
        /// <summary>
        /// Value and type are excluded from serialization; only SerializedValue, Modifier and
        /// ParameterTypeAssemblyQualifiedName travel over the wire.
        /// </summary>
        [NonSerialized]
        private object _value;
        [NonSerialized]
        private Type _parameterType = null;

        /// <summary>
        /// The parameterless form gives a null value typed as object with no modifier, which lets a
        /// serializer create an empty instance.
        /// </summary>
        public SingleChannelCallParameter()
            : this(null, typeof(object))
        {
        }

        public SingleChannelCallParameter(object value, Type parameterType)
            : this(value, parameterType, SingleChannelCallParameterModifier.None)
        {
        }

        public SingleChannelCallParameter(object value, Type parameterType, SingleChannelCallParameterModifier modifier)
        {
            _value = value;
            _parameterType = parameterType;
            Modifier = modifier;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <remarks>
        /// It is set by <see cref="SingleChannelCaller.Call"/>.
        /// </remarks>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets or sets the serialized value.
        /// </summary>
        /// <remarks>
        /// It is set by <see cref="NavisionCaller.Call"/>.
        /// </remarks>
        #region DataContract is using native type serialization (as string)
        [DataMember]
        public string SerializedValue { get; set; }
        #endregion //DataContract

        /// <summary>
        /// Gets or sets the modifier.
        /// </summary>
        [DataMember]
        public SingleChannelCallParameterModifier Modifier { get; set; }

        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        public Type ParameterType
        {
            get 
            {
                return _parameterType;
            }
            set
            {
                _parameterType = value;
            }
        }

        /// <summary>
        /// Gets or sets the assembly qualified name of the parameter.
        /// </summary>
        [DataMember]
        public string ParameterTypeAssemblyQualifiedName { get; set; }

        /// <summary>
        /// Compares this instance with another.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equality ignores ParameterType and the serialized fields; only Value and Modifier
            // are compared.
            return Compare(this, obj);
        }

        /// <summary>
        /// Gets the hash code of this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash is reference-based while Equals is value-based, so two equal parameters can
            // hash differently; hashed collections will not treat them as equal.
            return base.GetHashCode();
        }

        public static bool operator == (SingleChannelCallParameter obj1, SingleChannelCallParameter obj2)
        {
            return Compare(obj1, obj2);
        }

        public static bool operator != (SingleChannelCallParameter obj1, SingleChannelCallParameter obj2)
        {
            return !Compare(obj1, obj2);
        }

        private static bool Compare(object obj1, object obj2)
        {
            // Two nulls are equal and null never equals an instance; when obj1 is null the
            // operators do not recurse.
            if (obj1 == null)
                return obj2 == null;

            var isObject1 = (obj1 is SingleChannelCallParameter);
            var isObject2 = (obj2 is SingleChannelCallParameter);

            // Exactly one side of the expected type means unequal. If neither side is the expected
            // type, the casts below throw, which can only be reached from Equals with this as
            // obj1.
            if (isObject1 ^ isObject2)
                return false;

            var object1 = (SingleChannelCallParameter)obj1;
            var object2 = (SingleChannelCallParameter)obj2;

            // Value equality is delegated to Value.Equals, so for reference types without an
            // override, two separately deserialized values compare unequal.
            var areEquals =
                ((object1.Value == null && object2.Value == null)
                || (object1.Value != null && object1.Value.Equals(object2.Value)))
                && (object1.Modifier == object2.Modifier);

            return areEquals;
        }
    }
}
