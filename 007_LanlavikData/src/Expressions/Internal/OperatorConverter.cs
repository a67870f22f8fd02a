namespace Lanlavik.Data.Expressions.Internal
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Converts between Operator instances and their OperatorType codes, accepting either the enum
	/// itself or its name as text.
	/// </summary>
	internal class OperatorConverter : TypeConverter
	{
		// Overrides the CanConvertFrom method of TypeConverter.
		// The ITypeDescriptorContext interface provides the context for the
		// conversion. Typically, this interface is used at design time to 
		// provide information about the design-time container.
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only strings and OperatorType values are accepted as sources; ConvertFrom handles
			// exactly these two cases.
			return
				sourceType == typeof(string)
				|| sourceType == typeof(OperatorType);
		}

		// Overrides the CanConvertTo method of TypeConverter.
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return
				destinationType == typeof(string)
				|| destinationType == typeof(OperatorType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A null source yields null rather than a default operator.
			if(value == null)
			{
				return null;
			}

			OperatorType e;
			if(value.GetType() == typeof(OperatorType))
			{
				e = (OperatorType) value;
			}
			else
			{
				// Text is parsed by enum name and is case-sensitive; an unknown name makes
				// Enum.Parse throw.
				e = (OperatorType) Enum.Parse(typeof(OperatorType), Convert.ToString(value, culture));
			}

			return ConvertFromEnum(e);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Any destination other than OperatorType is treated as string, so the value must be
			// an Operator or this throws.
			if(destinationType == typeof(OperatorType))
			{
				return ConvertToEnum(value as Operator);
			}
			else
			{
				return Convert.ToString((value as Operator).OperatorType, culture);
			}
		}

		public static OperatorType ConvertToEnum(Operator op)
		{
			return op.OperatorType;
		}

		public static Operator ConvertFromEnum(OperatorType op)
		{
			return Operator.GetOperatorFromType(op);
		}
	}
}
