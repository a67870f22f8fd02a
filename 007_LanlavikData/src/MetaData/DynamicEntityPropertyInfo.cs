/*
 * Describes a property that has no compiled member behind it. Its name, type and attributes are
 * supplied at construction, and its value is stored in the Values of a DynamicEntity under that
 * name. Reflection-style callers read and write it through GetValue and SetValue. Methods that
 * would expose compiled accessors throw instead.
 */
namespace Lanlavik.Data.MetaData
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;

	public class DynamicEntityPropertyInfo : PropertyInfo
	{
		private readonly string _propertyName;
		private readonly Type _propertyType;
		private readonly IEnumerable<Attribute> _customAttributes;

		public DynamicEntityPropertyInfo(string propertyName, Type propertyType, IEnumerable<Attribute> attributes)
		{
			this._propertyName = propertyName;
			this._propertyType = propertyType;
			this._customAttributes = attributes;
		}

		public override string Name
		{
			get { return this._propertyName; }
		}

		public override Type PropertyType
		{
			get { return this._propertyType; }
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override Type DeclaringType
		{
			get { return typeof (DynamicEntity); }
		}

		public override Type ReflectedType
		{
			get { return typeof (DynamicEntity); }
		}

		public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
		{
			// The index, binder and culture arguments are ignored, and an obj that is not a
			// DynamicEntity fails the cast.
			return ((DynamicEntity) obj).Values[this.Name];
		}

		public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
		{
			((DynamicEntity) obj).Values[this.Name] = value;
		}

		public override object[] GetCustomAttributes(System.Type attributeType, bool inherit)
		{
			// Without a supplied attribute list, callers get null rather than an empty array.
			if(this._customAttributes == null)
			{
				return null;
			}

			// Keeps attributes whose runtime type is attributeType or derives from it; the inherit
			// flag plays no part.
			return
				this._customAttributes.Where(item => attributeType.IsAssignableFrom(item.GetType()))
					.ToArray();
		}

		public override object[] GetCustomAttributes(bool inherit)
		{
			// Every attribute is assignable to object, so this returns the whole supplied list, or
			// null when none was given.
			return this.GetCustomAttributes(typeof (object), inherit);
		}

		public override bool IsDefined(System.Type attributeType, bool inherit)
		{
			return false;
		}

		public override PropertyAttributes Attributes
		{
			get { return PropertyAttributes.None; }
		}

		public override MethodInfo[] GetAccessors(bool nonPublic)
		{
			// No getter or setter methods exist, so callers must go through GetValue and SetValue.
			throw new NotSupportedException();
		}

		public override MethodInfo GetGetMethod(bool nonPublic)
		{
			throw new NotSupportedException();
		}

		public override ParameterInfo[] GetIndexParameters()
		{
			throw new NotSupportedException();
		}

		public override MethodInfo GetSetMethod(bool nonPublic)
		{
			throw new NotSupportedException();
		}
	}
}
