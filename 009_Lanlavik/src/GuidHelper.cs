using System;

namespace Lanlavik
{
    public static class GuidHelper
    {
        public static bool IsEqual(Guid first, Guid second)
        {
            return first.Equals(second);
        }

        /// <summary>
        /// Two null values are equal; a null value equals no Guid.
        /// </summary>
        public static bool IsEqual(Guid? first, Guid? second)
        {
            return first.HasValue == second.HasValue && (!first.HasValue || first.Value.Equals(second.Value));
        }
    }
}
