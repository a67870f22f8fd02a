using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Lanlavik.Data.Internal;
using Lanlavik.Resources;
using ApplicationResourcesInstance = Lanlavik.ApplicationResources;
using ResourcesStringsInstance = Lanlavik.FrameworkResources;

namespace Lanlavik.Data
{
	/// <summary>
	/// Provides methods on Enum source to parse values and convert values
	/// </summary>
	/// <remarks>
	/// This class manage the new V10.4 Enum system. It is also able to manage the old Enum system to be compatible with the old one.
	/// </remarks>
	public static class EnumHelper
	{
		/// <summary>
		/// Holds one description manager per enum type, built on first use and kept for the life of
		/// the process.
		/// </summary>
		private static Dictionary<Type, IEnumValueDescriptionManager> _providers = new Dictionary<Type, IEnumValueDescriptionManager>();
		private static readonly object _providersLock = new object();

		/// <summary>
		/// A nullable enum type maps to the same manager as its underlying type, so int? and int
		/// share one cache entry.
		/// </summary>
		private static IEnumValueDescriptionManager GetEnumValueDescriptionManager(Type enumType)
		{
			IEnumValueDescriptionManager result = null;
			if (enumType.IsGenericType && enumType.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				enumType = Nullable.GetUnderlyingType(enumType);
			}
			// The lock covers both the lookup and the insert, so two threads asking for the same
			// type never create two managers.
			lock (_providersLock)
			{
				if (_providers.TryGetValue(enumType, out result) == false)
				{
					result = (IEnumValueDescriptionManager)Activator.CreateInstance(typeof(EnumValueDescriptionManager<>).MakeGenericType(enumType));
					_providers[enumType] = result;
				}
			}
			return result;
		}

		/// <summary>
		/// Retrieves the resource string identifier associated to a Enum member
		/// </summary>
		/// <param name="value">An enum member</param>
		/// <returns>The resource string identifier of the enum member. <see cref="String.Empty"/> if the enum member has no identifier.</returns>
		public static string GetResourceId<TEnum>(TEnum value)
		{
			// For a value type this test is false unless TEnum is nullable and has no value.
			if (value == null)
			{
				return string.Empty;
			}
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetEnumResourceValue(value);
		}

		/// <summary>
		/// Retrieves the specify param value.
		/// </summary>
		/// <typeparam name="TEnum">The type of the enum.</typeparam>
		/// <param name="value">The value.</param>
		/// <param name="paramNumber">The param number. From 0 to 9.</param>
		public static object GetEnumParamValue<TEnum>(TEnum value, int paramNumber)
		{
			if (value == null)
			{
				return null;
			}
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetEnumParamValue(value, paramNumber);
		}

		/// <summary>
		/// Retrieves the ResourcesSource of an enum.
		/// </summary>
		/// <param name="value">An enum member</param>
		/// <returns>The resource source of the enum member.</returns>
		/// <see cref="ResourcesSource"/>
		public static ResourcesSource GetResourcesSource<TEnum>(TEnum value)
		{
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetEnumResourceSourceValue(value);
		}

		/// <summary>
		/// Retrieves the parameters count of an enum.
		/// </summary>
		public static int GetParametersCount<TEnum>(TEnum value)
		{
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetParametersCount(value);
		}

		/// <summary>
		/// Retrieves the enum value of enum member.
		/// </summary>
		/// <param name="value">An enum member</param>
		public static string GetResourceString<TEnum>(TEnum value)
		{
			string result;
			// GetResourceId never returns null from its own null check, so the else branch runs
			// only if the manager returns null.
			if (GetResourceId(value) != null)
			{
				string context = GetResourceContext<TEnum>() ?? string.Empty;

				// A non-empty context is joined to the id with a dot, so context "Orders" and id
				// "State.Open" give "Orders.State.Open".
				if (!string.Equals(context, string.Empty, StringComparison.Ordinal))
				{
					context += ".";
				}
				string rId;
				// An id starting with "//" skips the context, so "//Common.Yes" becomes
				// "Common.Yes" whatever the context is.
				if (GetResourceId(value).StartsWith("//", StringComparison.Ordinal))
				{
					rId = GetResourceId(value).Remove(0, 2);
				}
				else
					rId = context + GetResourceId(value);

				object[] parameters;
				int parametersCount = GetParametersCount(value);
				// Parameters are read by index from 0 up to the count, so a count of 3 uses Param0
				// to Param2 as format arguments.
				if (parametersCount > 0)
				{
					parameters = new object[parametersCount];
					for (int i = 0; i < parametersCount; i++)
					{
						parameters[i] = GetEnumParamValue(value, i);
					}
				}
				else
					parameters = new object[0];

				switch (GetResourcesSource(value))
				{
					case ResourcesSource.IWResources:
					case ResourcesSource.Framework:
						// With no parameters the plain lookup is used, so braces in the resource
						// text are not treated as format placeholders.
						result = parameters.IsEmpty() ?
							ResourcesStringsInstance.Instance.GetString(rId) : ResourcesStringsInstance.Instance.GetString(rId, parameters);
						break;
					case ResourcesSource.ApplicationResources:
						result = parameters.IsEmpty() ?
							ApplicationResourcesInstance.Instance.GetString(rId) : ApplicationResourcesInstance.Instance.GetString(rId, parameters);
						break;
					default:
						// Any resource source other than the two handled here throws.
						throw new NotImplementedException(string.Format("Lanlavik.Windows.RessourceString.GetValue"));
				}
			}
			else
			{
				result = Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
			}
			// Resource texts may hold the escaped sequences "\r" and "\n" literally; these are
			// turned into real line breaks.
			result = result.Replace("\\r", "\r");
			result = result.Replace("\\n", "\n");
			return result;
		}

		/// <summary>
		/// Tries to retrieve an enum member by its data value
		/// </summary>
		/// <typeparam name="TEnum">Type of the enum.</typeparam>
		/// <param name="dataValue">The real database value which is assignable to this member</param>
		/// <param name="result">out parameter; <c>null</c> if parse failed else the enim member.</param>
		/// <returns><c>true</c> on success, <c>false</c> on failure.</returns>
		public static bool Parse<TEnum>(string dataValue, out TEnum result)
		{
			// A null or empty data value always gives false with the default member, and the
			// manager is not called.
			if (string.IsNullOrEmpty(dataValue))
			{
				result = default(TEnum);
			}
			else
			{
				// Starting from default(TEnum) means a failed parse leaves null for reference
				// types and the zero member for enums.
				object enumResult = default(TEnum); // To force null for reference types
				bool resultparsed = GetEnumValueDescriptionManager(typeof(TEnum)).Parse(dataValue, out enumResult);
				result = (TEnum)enumResult;
				return resultparsed;
			}
			return false;
		}

		/// <summary>
		/// Tries to retrieve an enum member by its numeric value
		/// </summary>
		/// <typeparam name="TEnum">Type of the enum.</typeparam>
		/// <param name="numericValue">The real database value which is assignable to this member</param>
		/// <param name="result">out parameter; the enim member.</param>
		/// <returns><c>true</c> on success, <c>false</c> on failure.</returns>
		public static bool Parse<TEnum>(int numericValue, out TEnum result)
		{
			object enumResult = default(TEnum); // To force null for reference types
			bool resultparsed = GetEnumValueDescriptionManager(typeof(TEnum)).Parse(numericValue, out enumResult);
			result = (TEnum)enumResult;
			return resultparsed;
		}

		/// <summary>
		/// Determines the real data value of a enum member, which is the string representation stored in the database
		/// </summary>
		/// <returns>The member's data value, or an empty string when this member is an old "editable value"</returns>
		public static string GetDataValue<TEnum>(TEnum value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetEnumDataValue(value);
		}

		/// <summary>
		/// This first constructor version can't be used with Lanlavik old obsolete enum class <see cref="DataTypes.EnumBase"/>
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
		public static string[] GetDataValues<TEnum>() where TEnum : struct
		{
			// Only true enum types are accepted here; every member is listed, including ones whose
			// data value comes back empty.
			TEnum[] values = (TEnum[])Enum.GetValues(typeof(TEnum));
			string[] names = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				names[i] = GetDataValue<TEnum>(values[i]);
			}
			return names;
		}

		/// <summary>
		/// Retrieves the enum numeric value.
		/// </summary>
		public static int GetNumericValue<TEnum>(TEnum value)
		{
			if (value == null)
			{
				return 0;
			}
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetEnumNumericValue(value);
		}

		/// <summary>
		/// Retrieves all data values  of the specified enum value flags.	
		/// </summary>
		/// <typeparam name="TEnum">The enum type</typeparam>
		/// <param name="input">A specific enum value flags.</param>
		public static IEnumerable<string> GetFlagedDataValues<TEnum>(TEnum input)
		{
			return GetFlagedValues(input, attr => attr.DataValue);
		}

		/// <summary>
		/// Retrieves all numeric values of the specified enum value flags.	
		/// </summary>
		/// <typeparam name="TEnum">The enum type</typeparam>
		/// <param name="input">A specific enum value flags.</param>
		public static IEnumerable<int> GetFlagedNumericValues<TEnum>(TEnum input)
		{

			return GetFlagedValues(input, attr => attr.NumericValue);
		}

		private static IEnumerable<TValue> GetFlagedValues<TEnum, TValue>(TEnum input, Func<EnumValueDescriptionAttribute, TValue> getValue)
		{
			if (getValue == null)
				throw new ArgumentNullException("getValue");

			// The cast through object throws if TEnum is not an enum type.
			var inputBase = (Enum)(object)input;
			var descriptionManager = GetEnumValueDescriptionManager(typeof(TEnum));
			foreach (Enum enumValue in Enum.GetValues(input.GetType()))
			{
				// HasFlag is true for a zero member whatever the input is, so a member worth zero
				// is always included if it has an attribute.
				if (inputBase.HasFlag(enumValue) == false)
					continue;
				EnumValueDescriptionAttribute attribute;
				// Members that match but carry no description attribute are skipped without a
				// value.
				if (descriptionManager.TryGetAttribut(enumValue, out attribute) == true)
				{
					yield return getValue(attribute);
				}
			}
		}

		/// <summary>
		/// Gets the name of the resource context used for this enum type.
		/// </summary>
		public static string GetResourceContext<TEnum>() // Get the Resource Context of the enum type
		{
			return GetEnumValueDescriptionManager(typeof(TEnum)).GetResourceContext();
		}

		/// <summary>
		/// Gets the enum attribute.
		/// </summary>
		public static bool TryGetAttribute<TEnum>(TEnum value, out EnumValueDescriptionAttribute attribute)
		{
			return GetEnumValueDescriptionManager(typeof(TEnum)).TryGetAttribut(value, out attribute);
		}

		/// <summary>
		/// Helper used for unit test purpose.
		/// </summary>
		/// <param name="enumType">Type of the enum to check.</param>
		/// <example>
		/// <code title="Unit Test"><![CDATA[
		/// List<Type> enumTypes = new List<Type>(SolisFramework.Tools.ReflectionManager.GetEnumTypesFromAssembly(Assembly.Load("Invoicing.Base")));
		///	enumTypes.AddRange(SolisFramework.Tools.ReflectionManager.GetEnumTypesFromAssembly(Assembly.Load("Invoicing.Arp.Base")));
		///	foreach (Type enumType in enumTypes)
		///	{
		///		EnumHelper.CheckEnumAttributes(enumType);
		///	}	    
		/// ]]></code>
		/// </example>
		public static void CheckEnumAttributes(Type enumType)
		{
			ICollection<String> notanotation = new List<string>();

			if (enumType == null)
			{
				throw new ArgumentNullException("enumType");
			}
			// Every public static field of the enum is a member; members with no
			// EnumValueDescriptionAttribute are gathered by name.
			foreach (MemberInfo memberInfo in enumType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField))
			{
				object[] attrs = memberInfo.GetCustomAttributes(typeof(EnumValueDescriptionAttribute), true);
				if (attrs != null && attrs.Length > 0)
				{
					var firstOrDefault = attrs.FirstOrDefault(a => a is EnumValueDescriptionAttribute) as EnumValueDescriptionAttribute;
					if (firstOrDefault == null)
					{
						notanotation.Add(memberInfo.Name);
					}
				}
				else
				{
					notanotation.Add(memberInfo.Name);
				}
			}
		}

		/// <summary>
		/// Retrieves the enum member matching a data value, or the default value when none matches.
		/// </summary>
		/// <param name="dataValue">The real database value which is assignable to the member</param>
		public static TEnum GetValueOfEnum<TEnum>(string dataValue)
		{
			TEnum result;
			// A failed parse returns default(TEnum) even if the manager set result to something
			// else.
			if (Parse(dataValue, out result) == false)
				return default(TEnum);
			return result;
		}

		/// <summary>
		/// Retrieves the enum member matching a numeric value, or the default value when none matches.
		/// </summary>
		/// <param name="numericValue">The numeric value of the member</param>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
		public static TEnum GetValueOfEnum<TEnum>(int numericValue)
		{
			TEnum result;
			if (Parse(numericValue, out result) == false)
				return default(TEnum);
			return result;
		}

	}


}
