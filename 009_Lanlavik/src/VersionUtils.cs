using System;

namespace Lanlavik
{
    public static class VersionUtils
    {
        /// <summary>
        /// The version 0.0.0.0.
        /// </summary>
        public static readonly Version Empty = new Version(0, 0, 0, 0);

        /// <summary>
        /// The version with its four parts, the missing ones at 0 (1.2 gives 1.2.0.0); Empty for null.
        /// </summary>
        public static Version GetCompleteVersion(Version version)
        {
            if (version == null)
            {
                return Empty;
            }

            return new Version(version.Major, version.Minor, System.Math.Max(version.Build, 0), System.Math.Max(version.Revision, 0));
        }

        /// <summary>
        /// Compares the complete versions: 1.2 and 1.2.0.0 are equal.
        /// </summary>
        public static int Compare(Version first, Version second)
        {
            return GetCompleteVersion(first).CompareTo(GetCompleteVersion(second));
        }
    }

    public static class VersionHelper
    {
        /// <summary>
        /// Compares the first fieldCount parts of the versions (a missing part counts as 0).
        /// </summary>
        public static int CompareTo(Version first, Version second, int fieldCount)
        {
            Version a = VersionUtils.GetCompleteVersion(first);
            Version b = VersionUtils.GetCompleteVersion(second);
            int[] left = { a.Major, a.Minor, a.Build, a.Revision };
            int[] right = { b.Major, b.Minor, b.Build, b.Revision };
            for (int index = 0; index < System.Math.Min(fieldCount, 4); index++)
            {
                int result = left[index].CompareTo(right[index]);
                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }
    }
}
