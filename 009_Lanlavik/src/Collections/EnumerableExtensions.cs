using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lanlavik.Collections
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The results of the selector that are not null.
        /// </summary>
        public static IEnumerable<TResult> Choose<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            Requires.NotNull(source, nameof(source));
            Requires.NotNull(selector, nameof(selector));
            return source.Select(selector).Where(result => result != null);
        }

        /// <summary>
        /// A read-only list of the items in their natural order.
        /// </summary>
        public static IReadOnlyList<T> ToSortedReadOnlyList<T>(this IEnumerable<T> source)
        {
            Requires.NotNull(source, nameof(source));
            var list = source.ToList();
            list.Sort();
            return new ReadOnlyCollection<T>(list);
        }

        public static bool IsEmpty(this IEnumerable source)
        {
            Requires.NotNull(source, nameof(source));
            return !source.GetEnumerator().MoveNext();
        }

        public static bool IsNotNullOrEmpty(this IEnumerable source)
        {
            return source != null && source.GetEnumerator().MoveNext();
        }
    }

    /// <summary>
    /// Compares strings ignoring their case (ordinal).
    /// </summary>
    public class StringCaseInsensitiveComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            return obj == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }
    }
}
