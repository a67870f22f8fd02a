/*
 * Guard helpers that throw ArgumentNullException for null and ArgumentException for an empty
 * string or empty sequence, each naming the given parameter.
 */
using System;
using System.Collections;

namespace Lanlavik
{
    /// <summary>
    /// Argument checks shared by every part: each throws the matching argument exception, named after the parameter.
    /// </summary>
    public static class Requires
    {
        public static void NotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void NotNullOrEmpty(string value, string parameterName)
        {
            // Null is checked first, so a null string raises ArgumentNullException before Length
            // is read.
            NotNull(value, parameterName);
            if (value.Length == 0)
            {
                throw new ArgumentException("The value cannot be empty.", parameterName);
            }
        }

        public static void NotNullOrEmpty(IEnumerable values, string parameterName)
        {
            NotNull(values, parameterName);
            // Only one element is requested, so a long sequence is not walked; new string[0] fails
            // here.
            if (!values.GetEnumerator().MoveNext())
            {
                throw new ArgumentException("The collection cannot be empty.", parameterName);
            }
        }
    }
}
