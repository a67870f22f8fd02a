/*
 * The default plug-in for DependOn validation: it resolves property types and properties by plain
 * reflection, and its virtual members let a subclass supply other types or lookups.
 */
using System.Reflection;

namespace Lanlavik.Data.MetaData
{
    internal class TypeMetaDataRepositoryComplementary
    {
        public virtual System.Type GetPropertyType(PropertyInfo propertyInfo)
        {
            return propertyInfo.PropertyType;
        }

        internal virtual PropertyInfo GetPropertyInfo(System.Type ownerType, string propertyName)
        {
            return ownerType.GetProperty(propertyName);
        }
    }
}
