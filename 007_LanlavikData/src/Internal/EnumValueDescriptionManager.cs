/*
 * Maps the values of an enum type to the descriptions attached to them by attributes. Callers can
 * turn a value into its data text, number, resource id, resource source or parameters, and turn
 * data text or a number back into a value. The constructor does all the reflection once and fills
 * three dictionaries, so every later call is a lookup in them. The explicit interface members take
 * the value as object and cast it to TEnum before delegating to the typed methods, so callers that
 * know the enum only at run time use the same tables.
 */
namespace Lanlavik.Data.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    using Lanlavik.Resources;

    /// <summary>
    /// The tables are filled only in the constructor and never changed afterwards, so one instance
    /// can serve repeated lookups for the same TEnum.
    /// </summary>
    internal class EnumValueDescriptionManager<TEnum> : IEnumValueDescriptionManager
    {
        #region Constructors

        public EnumValueDescriptionManager()
        {
            // gets the main description of the enum
            object[] enumDescriptionAttributes = typeof(TEnum).GetCustomAttributes(typeof(EnumDescriptionAttribute), true);
            // Only the first EnumDescriptionAttribute is read; without one, _resourceContext stays
            // null and GetResourceContext returns null.
            if (enumDescriptionAttributes != null && enumDescriptionAttributes.Length > 0)
            {
                EnumDescriptionAttribute attribute = (EnumDescriptionAttribute) enumDescriptionAttributes[0];
                this._resourceContext = attribute.ResourceContext;
            }

            // gets the description of the values
            FieldInfo[] infos = typeof(TEnum).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
            // Fields without an EnumValueDescriptionAttribute are skipped, so their values have no
            // entry and every lookup method falls back to its default for them.
            foreach (FieldInfo fieldInfo in infos)
            {
                object[] currentAttributes = fieldInfo.GetCustomAttributes(typeof(EnumValueDescriptionAttribute), true);
                if (currentAttributes != null && currentAttributes.Length > 0)
                {
                    EnumValueDescriptionAttribute attribute = (EnumValueDescriptionAttribute) currentAttributes[0];
                    // The count is computed once here and stored on the attribute kept in
                    // _attributes, so GetParametersCount(object) later reads it without scanning
                    // Param0 to Param9 again.
                    attribute.ParametersCount = GetParametersCount(attribute);
                    TEnum enumValue = (TEnum) fieldInfo.GetValue(null);
                    // Dictionary.Add throws on a duplicate key, so two enum names that share one
                    // underlying value and both carry the attribute make the constructor throw.
                    this._attributes.Add(enumValue, attribute);
                    // A DataValue takes precedence: when it is set, the NumericValue is not
                    // registered for Parse(int) even if it is also given, and a NumericValue of
                    // int.MinValue is treated as having no numeric value.
                    if (attribute.DataValue != null)
                    {
                        // Keys are stored upper-cased with the invariant culture, and
                        // Parse(string) upper-cases its input the same way, so "abc" and "ABC"
                        // find the same value; two DataValues that differ only in case collide and
                        // Add throws.
                        this._dataValuesToEnum.Add(attribute.DataValue.ToUpperInvariant(), enumValue);
                    }
                    else if (attribute.NumericValue != int.MinValue)
                    {
                        this._numericValuesToEnum.Add(attribute.NumericValue, enumValue);
                    }
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        #region Methods

        /// <summary>Gets the parameters count ( from Param0 to Param9 )</summary>
        /// <param name="valueDescription">The instance value.</param>
        /// <returns>Parameter count.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int GetParametersCount(EnumValueDescriptionAttribute valueDescription)
        {
            // Counts the leading non-null parameters and stops at the first null: with Param0 and
            // Param1 set and Param2 null the result is 2, even if Param3 is set, and with all ten
            // set it is 10.
            if (valueDescription.Param0 == null)
            {
                return 0;
            }

            if (valueDescription.Param1 == null)
            {
                return 1;
            }

            if (valueDescription.Param2 == null)
            {
                return 2;
            }

            if (valueDescription.Param3 == null)
            {
                return 3;
            }

            if (valueDescription.Param4 == null)
            {
                return 4;
            }

            if (valueDescription.Param5 == null)
            {
                return 5;
            }

            if (valueDescription.Param6 == null)
            {
                return 6;
            }

            if (valueDescription.Param7 == null)
            {
                return 7;
            }

            if (valueDescription.Param8 == null)
            {
                return 8;
            }

            if (valueDescription.Param9 == null)
            {
                return 9;
            }

            return 10;
        }

        #endregion
        #endregion

        #region IEnumValueDescriptionManager Members

        bool IEnumValueDescriptionManager.TryGetAttribut(object value, out EnumValueDescriptionAttribute attribute)
        {
            // value must unbox to TEnum; otherwise the cast throws.
            return this.TryGetAttribut((TEnum) value, out attribute);
        }

        #endregion

        /// <summary>Tries the get attribut.</summary>
        /// <param name="value">The value.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns>Tells if there is an attribut for the value.</returns>
        public bool TryGetAttribut(TEnum value, out EnumValueDescriptionAttribute attribute)
        {
            return this._attributes.TryGetValue(value, out attribute);
        }

        /// <summary>Gets the enum numeric value.</summary>
        /// <param name="value">The instance value.</param>
        /// <returns>The numeric value.</returns>
        public int GetEnumNumericValue(TEnum value)
        {
            EnumValueDescriptionAttribute attribute;
            if (TryGetAttribut(value, out attribute))
            {
                // Returns the stored NumericValue as is; 0 is also what a value without an
                // attribute gets.
                return attribute.NumericValue;
            }

            return 0;
        }

        /// <summary>Gets the enum data value.</summary>
        /// <param name="value">The instance value.</param>
        /// <returns>The data value.</returns>
        public string GetEnumDataValue(TEnum value)
        {
            EnumValueDescriptionAttribute attribute;
            if (TryGetAttribut(value, out attribute))
            {
                return attribute.DataValue;
            }

            // null here marks a value without an attribute, as in GetEnumResourceValue.
            return null;
        }

        /// <summary>Gets the enum resource value.</summary>
        /// <param name="value">The instance value.</param>
        /// <returns>The id of the resource of the value.</returns>
        public string GetEnumResourceValue(TEnum value)
        {
            EnumValueDescriptionAttribute attribute;
            if (TryGetAttribut(value, out attribute))
            {
                return attribute.ResourceId;
            }

            return null;
        }

        /// <summary>Gets the value of the enum param.</summary>
        /// <param name="value">The instance value.</param>
        /// <param name="paramNum">The param number.</param>
        /// <returns>The param value.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when paramNum is not between 0 and 9</exception>
        public object GetEnumParamValue(TEnum value, int paramNum)
        {
            EnumValueDescriptionAttribute attribute;
            if (TryGetAttribut(value, out attribute))
            {
                // The range of paramNum is checked only when the value has an attribute; otherwise
                // the method reaches the end and returns a boxed 0 whatever paramNum is.
                switch (paramNum)
                {
                    case 0:
                        return attribute.Param0;
                    case 1:
                        return attribute.Param1;
                    case 2:
                        return attribute.Param2;
                    case 3:
                        return attribute.Param3;
                    case 4:
                        return attribute.Param4;
                    case 5:
                        return attribute.Param5;
                    case 6:
                        return attribute.Param6;
                    case 7:
                        return attribute.Param7;
                    case 8:
                        return attribute.Param8;
                    case 9:
                        return attribute.Param9;
                    default:
                        throw new ArgumentOutOfRangeException("paramNum", "The param value should be between 0 and 9");
                }
            }

            // When the value has an attribute, an unset parameter comes back as null; a value
            // without an attribute returns a boxed int 0 here instead.
            return 0;
        }

        /// <summary>Parses the text.</summary>
        /// <param name="text">The instance text.</param>
        /// <param name="result">The result.</param>
        /// <returns>Tells if the text has a enum value.</returns>
        public bool Parse(string text, out TEnum result)
        {
            // text must not be null, since it is upper-cased before the lookup; on a miss, result
            // is default(TEnum) and false is returned.
            return this._dataValuesToEnum.TryGetValue(text.ToUpperInvariant(), out result);
        }

        /// <summary>Parses the text.</summary>
        /// <param name="numericValue">The instance numeric value.</param>
        /// <param name="result">The result.</param>
        /// <returns>Tells if the numeric value has a enum value.</returns>
        public bool Parse(int numericValue, out TEnum result)
        {
            // Only numeric values registered in the constructor match, that is, those of
            // attributes with no DataValue and a NumericValue other than int.MinValue.
            return this._numericValuesToEnum.TryGetValue(numericValue, out result);
        }

        #region IEnumValueDescriptionManager Members

        object IEnumValueDescriptionManager.GetEnumParamValue(object value, int paramNumber)
        {
            return this.GetEnumParamValue((TEnum) value, paramNumber);
        }

        string IEnumValueDescriptionManager.GetEnumDataValue(object value)
        {
            return this.GetEnumDataValue((TEnum) value);
        }

        int IEnumValueDescriptionManager.GetEnumNumericValue(object value)
        {
            return this.GetEnumNumericValue((TEnum) value);
        }

        string IEnumValueDescriptionManager.GetEnumResourceValue(object value)
        {
            return this.GetEnumResourceValue((TEnum) value);
        }

        bool IEnumValueDescriptionManager.Parse(string text, out object result)
        {
            TEnum enumValue;
            bool returnValue = this.Parse(text, out enumValue);
            // On failure the out parameter receives a boxed default(TEnum), not null.
            result = enumValue;
            return returnValue;
        }

        bool IEnumValueDescriptionManager.Parse(int numericValue, out object result)
        {
            TEnum enumValue;
            bool returnValue = this.Parse(numericValue, out enumValue);
            result = enumValue;
            return returnValue;
        }

        /// <summary>Gets the resource source of the enum value.</summary>
        /// <param name="value">The instance value.</param>
        /// <returns>The resource source.</returns>
        public ResourcesSource GetEnumResourceSourceValue(object value)
        {
            EnumValueDescriptionAttribute attribute;
            if (this.TryGetAttribut((TEnum) value, out attribute))
            {
                return attribute.ResourceSource;
            }

            // Values without an attribute are reported as application resources.
            return ResourcesSource.ApplicationResources;
        }

        /// <summary>Gets the resource context of the enum.</summary>
        /// <returns>The resource context.</returns>
        public string GetResourceContext()
        {
            return this._resourceContext;
        }

        /// <summary>Gets the parameters count of the enum value.</summary>
        /// <param name="value">The instance value.</param>
        /// <returns>Parameter count.</returns>
        public int GetParametersCount(object value)
        {
            EnumValueDescriptionAttribute attribute;
            if (this.TryGetAttribut((TEnum) value, out attribute))
            {
                return attribute.ParametersCount;
            }

            // Returns the count cached at construction, which is 0 both when the value has no
            // attribute and when its Param0 is null.
            return 0;
        }

        #endregion

        #region Fields

        private readonly string _resourceContext;

        /// <summary>
        /// Holds one attribute per described enum value and backs every value-to-description
        /// lookup.
        /// </summary>
        private Dictionary<TEnum, EnumValueDescriptionAttribute> _attributes = new Dictionary<TEnum, EnumValueDescriptionAttribute>();

        /// <summary>
        /// Reverse map from upper-cased DataValue to enum value, read by Parse(string).
        /// </summary>
        private Dictionary<string, TEnum> _dataValuesToEnum = new Dictionary<string, TEnum>();

        /// <summary>
        /// Reverse map from NumericValue to enum value, read by Parse(int); it holds only values
        /// whose attribute has no DataValue.
        /// </summary>
        private Dictionary<int, TEnum> _numericValuesToEnum = new Dictionary<int, TEnum>();

        #endregion
    }
}
