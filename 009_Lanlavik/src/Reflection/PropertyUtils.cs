using System.Reflection;

namespace Lanlavik.Reflection
{
    public static class PropertyUtils
    {
        /// <summary>
        /// Reads a property path ("Customer.Address.City") of the target; false when a step is missing or a value on
        /// the way is null.
        /// </summary>
        public static bool GetValueProperty(object target, string path, out object value)
        {
            value = null;
            if (target == null || string.IsNullOrEmpty(path))
            {
                return false;
            }

            object current = target;
            foreach (string name in path.Split('.'))
            {
                if (current == null)
                {
                    return false;
                }

                PropertyInfo property = current.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if (property == null || property.GetIndexParameters().Length > 0)
                {
                    return false;
                }

                current = property.GetValue(current, null);
            }

            value = current;
            return true;
        }

        /// <summary>
        /// The value of a property path of the source, null when it cannot be read.
        /// </summary>
        public static object GetSourceValue(object source, string path)
        {
            object value;
            return GetValueProperty(source, path, out value) ? value : null;
        }
    }
}
