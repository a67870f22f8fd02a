using System;
using System.Collections.Generic;
using System.Globalization;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.Processors
{
    internal interface IInformationStatesProcessor
    {
        void UpdateAllInstallationStates(List<ControllableUpdateDescription> updates);
    }

    /// <summary>
    /// Works out the install state of each targeted installation from what the earlier steps
    /// gathered: the installed version and revisions read from the layer manifests, the package
    /// description and the download state. States recorded by an install report (Installed,
    /// Failed) or set by the package refresh (Different, Unknown) are kept.
    /// </summary>
    internal class InformationStatesProcessor : IInformationStatesProcessor
    {
        public void UpdateAllInstallationStates(List<ControllableUpdateDescription> updates)
        {
            foreach (ControllableUpdateDescription update in updates)
            {
                foreach (TargetedInstallation installation in update.Installations)
                {
                    if (installation.State == InstallationState.Failed || installation.State == InstallationState.Different || installation.State == InstallationState.Unknown)
                    {
                        continue;
                    }
                    if (IsInstalled(update.PackageUpdateDescription, installation))
                    {
                        installation.State = InstallationState.Installed;
                    }
                    else if (installation.State != InstallationState.Installed)
                    {
                        bool isDownloaded = update.DownloadState == DownloadState.ShouldBeReady || update.DownloadState == DownloadState.Completed;
                        installation.State = isDownloaded ? InstallationState.ReadyToInstall : InstallationState.Unknown;
                    }
                }
            }
        }

        /// <summary>
        /// A setup is installed when the installed version reaches the package version, a patch
        /// when the installed client and services revisions reach the patch's. A parameters
        /// package leaves no trace in the manifests: only its install report tells.
        /// </summary>
        private static bool IsInstalled(PackageUpdate package, TargetedInstallation installation)
        {
            SetupDescription description = package?.PackageDescription;
            Version installedVersion;
            if (description == null || !Version.TryParse(installation.Application?.Version, out installedVersion))
            {
                return false;
            }
            if (description.PackageDataType == SetupPackageType.Patch)
            {
                return GetRevision(package, "ClientRevision") <= installedVersion.Revision
                    && GetRevision(package, "ServicesRevision") <= installation.ServiceRevision;
            }
            Version packageVersion;
            return description.PackageDataType == SetupPackageType.Setup && Version.TryParse(description.Version, out packageVersion) && packageVersion <= installedVersion;
        }

        private static int GetRevision(PackageUpdate package, string key)
        {
            string value;
            return package.Properties != null && package.Properties.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : -1;
        }
    }
}
