using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Data
{
    /// <summary>
    ///  Class helper pour IEnumerable
    /// </summary>
    public static class EnumerableHelper
    {
        /// <summary>
        /// Determines if the IEnumerable&lt;T&gt; is empty (no enumerated values at all)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <returns>True if the list is empty</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                return true;
            }

            // Any stops at the first element, so a lazy sequence is started but not fully
            // enumerated.
            return (source.Any() == false);
        }

        /// <summary>
        /// Eviter d'avoir à faire "Business.List == null || Business.List.Count = 0" dans le code
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // A null source counts as empty, so callers need no separate null test.
            return (source == null || !source.Any());
        }

        /// <summary>
        /// Eviter d'avoir à faire "Business.List != null &amp;&amp; Business.List.Count != 0" dans le code
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return !source.IsNullOrEmpty();
        }
    }
}
