using System;

namespace Lanlavik
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Whether the complete versions are equal (1.2 equals 1.2.0.0); two nulls are equal.
        /// </summary>
        public static bool IsEquals(this Version version, Version other)
        {
            if (version == null || other == null)
            {
                return version == null && other == null;
            }

            return VersionUtils.Compare(version, other) == 0;
        }
    }

    public static class PredicateExtensions
    {
        /// <summary>
        /// A predicate true when both are (a null one counts as true).
        /// </summary>
        public static Predicate<T> And<T>(this Predicate<T> first, Predicate<T> second)
        {
            if (first == null)
            {
                return second;
            }

            if (second == null)
            {
                return first;
            }

            return value => first(value) && second(value);
        }
    }
}
