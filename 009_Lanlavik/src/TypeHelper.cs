using System;
using System.Collections.Generic;

namespace Lanlavik
{
    /// <summary>
    /// Questions on types asked by the cloning, backup and loading code.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// A generic type implementing IList&lt;T&gt; (List&lt;T&gt;, Collection&lt;T&gt;...).
        /// </summary>
        public static bool IsListGeneric(Type type)
        {
            Requires.NotNull(type, nameof(type));
            if (!type.IsGenericType)
            {
                return false;
            }

            foreach (Type implemented in type.GetInterfaces())
            {
                if (implemented.IsGenericType && implemented.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A primitive, an enum, a decimal, a date or a Guid (a nullable of one of them too): copied by value.
        /// </summary>
        public static bool IsPrimitive(Type type)
        {
            Requires.NotNull(type, nameof(type));
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        /// <summary>
        /// A class that can be instantiated: not abstract, not an interface, not a string, not a delegate.
        /// </summary>
        public static bool IsRealClass(Type type)
        {
            Requires.NotNull(type, nameof(type));
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
        }

        public static bool IsValueOrString(Type type)
        {
            Requires.NotNull(type, nameof(type));
            return type.IsValueType || type == typeof(string);
        }

        /// <summary>
        /// Whether baseType is type itself or an ancestor class of it; level then counts the inheritance steps between
        /// them (0 for the type itself).
        /// </summary>
        public static bool IsAncestorBaseClass(Type type, Type baseType, ref int level)
        {
            Requires.NotNull(baseType, nameof(baseType));
            int steps = 0;
            for (Type current = type; current != null; current = current.BaseType, steps++)
            {
                // A type loaded for reflection only never equals the runtime type: the full names are compared too.
                if (current == baseType || (current.FullName != null && current.FullName == baseType.FullName)
                    || (baseType.IsGenericTypeDefinition && current.IsGenericType && current.GetGenericTypeDefinition() == baseType))
                {
                    level = steps;
                    return true;
                }
            }

            return false;
        }
    }
}
