using System;
using Lanlavik.Resources;

namespace Lanlavik.Data.Internal
{
	/// <summary>
	/// Reads enum metadata from EnumValueDescription attributes on values passed as object.
	/// </summary>
	internal interface IEnumValueDescriptionManager
	{
		/// <summary>
		/// Underlying integer of the enum value.
		/// </summary>
		int GetEnumNumericValue(object value);
		/// <summary>
		/// Description text resolved from the value's resource key.
		/// </summary>
		string GetEnumResourceValue(object value);
		/// <summary>
		/// Get Enum Param Value.
		/// </summary>
		/// <param name="paramNum">Param index must be 0 up to 2.</param>
		object GetEnumParamValue(object value, int paramNum);
		/// <summary>
		/// Both Parse overloads report failure through the boolean rather than throwing.
		/// </summary>
		bool Parse(string text, out Object result);
		bool Parse(int numericValue, out Object result);
		ResourcesSource GetEnumResourceSourceValue(object value);
		/// <summary>
		/// Retourne le context dans lequel sont stockées les ressources utilisées pour retourner les descriptions.
		/// </summary>
		string GetResourceContext();
		/// <summary>
		/// Get string value of an enumeration.Data attribut.
		/// </summary>
		string GetEnumDataValue(object value);
		/// <summary>
		/// False when the value carries no EnumValueDescription attribute.
		/// </summary>
		bool TryGetAttribut(object value, out EnumValueDescriptionAttribute attribute);
		/// <summary>
		/// Number of extra parameters on the value's attribute, bounding paramNum.
		/// </summary>
		int GetParametersCount(object value);
	}
}
