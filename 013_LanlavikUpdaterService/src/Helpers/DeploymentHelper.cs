using System;
using Lanlavik.Data.Deployment;

namespace Lanlavik.UpdaterService.Helpers
{
    internal static class DeploymentHelper
    {
        /// <summary>
        /// A setup suits the calling application when the application's version lies within the
        /// setup's VersionMin..VersionMax (bounds given and readable only) and today lies within
        /// its validity dates (dates given only).
        /// </summary>
        internal static bool IsClientCompatible(PackageUpdate package, DeploymentProviderInfos clientInfos)
        {
            SetupDescription description = package?.PackageDescription;
            if (description == null)
            {
                return false;
            }
            Version applicationVersion;
            if (Version.TryParse(clientInfos?.ApplicationInfos?.Version, out applicationVersion))
            {
                Version bound;
                if (Version.TryParse(description.VersionMin, out bound) && applicationVersion < bound)
                {
                    return false;
                }
                if (Version.TryParse(description.VersionMax, out bound) && applicationVersion > bound)
                {
                    return false;
                }
            }
            DateTime today = DateTime.Today;
            return (description.ValidityMinDate == default(DateTime) || description.ValidityMinDate <= today)
                && (description.ValidityMaxDate == default(DateTime) || today <= description.ValidityMaxDate);
        }
    }
}
