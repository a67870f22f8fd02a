using System.Collections.Generic;

namespace Limilabs.Infrastructure {
    internal class IListExtensions {
        /// <summary>
        /// Helper method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        /// <param name="toAdd">To add.</param>
        public static void AddRange<T>(IList<T> list, ICollection<T> toAdd) {
            foreach (var o in toAdd) {
                list.Add(o);
            }
        }

        /// <summary>
        /// Helper method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static T FirstOrDefault<T>(IList<T> list) {
            // Returns default(T) for an empty list instead of throwing.
            if (list.Count == 0)
                return default(T);
            return list[0];
        }

        /// <summary>
        /// Helper method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">The list.</param>
        /// <param name="i">The i.</param>
        /// <returns></returns>
        public static T SafeGet<T>(IList<T> list, int i) {
            // Indexes at or past the end give default(T); a negative index still throws.
            if (list.Count <= i) return default(T);
            return list[i];
        }
    }
}
