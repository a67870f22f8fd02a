/*
 * Strips the revision part from a Version.
 */
using System;

namespace Lanlavik.UpdaterService.Data
{
    public static class VersionHelper
    {
        public static Version WithoutRevision(this Version version)
        {
            Requires.NotNull(version, nameof(version));
            return version.Build < 0
                ? new Version(version.Major, version.Minor)
                : new Version(version.Major, version.Minor, version.Build);
        }
    }
}
