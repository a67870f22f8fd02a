/*
 * For each update that has a download description, refreshes the list of installations it targets,
 * one per application path recorded for the download. Missing installations are added in the
 * analyzing state. Each one's client version and service revision are then read from the patch
 * manifests under the application's Client and Services folders. Any failure to read the client
 * manifest marks the installation Unknown instead of stopping the loop.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.Helpers
{
    class TargetedInstallationsDataProcessor : ITargetedInstallationsDataProcessor
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateTargetedInstallationsData(List<ControllableUpdateDescription> updates)
        {
            foreach (ControllableUpdateDescription update in updates.Where(update => update.DownloadDescription != null))
            {
                // ApplicationPaths maps a path to an application name: the key is the path and the
                // value the name.
                foreach (KeyValuePair<string, string> kpApplication in update.DownloadDescription.ApplicationPaths)
                {
                    string applicationName = kpApplication.Value;
                    string applicationPath = kpApplication.Key;

                    // Name and path are both compared case-insensitively, so an existing entry
                    // differing only in case is reused.
                    TargetedInstallation targetedInstall = update.Installations.FirstOrDefault(install =>
                                                                                    String.Equals(install.Application.ApplicationName,
                                                                                                  applicationName,
                                                                                                  StringComparison
                                                                                                      .OrdinalIgnoreCase) &&
                                                                                    String.Equals(install.Application.ApplicationPath,
                                                                                                  applicationPath,
                                                                                                  StringComparison
                                                                                                      .OrdinalIgnoreCase));
                    if (targetedInstall == null)
                    {
                        update.Installations.Add(new TargetedInstallation
                                                 {
                                                     Application = new ApplicationDescription(applicationName, applicationPath),
                                                 });
                        // Last() returns the entry just added; only new entries get
                        // IsProcessingAnalyzing, and existing ones keep their state unless reading
                        // fails.
                        targetedInstall = update.Installations.Last();
                        targetedInstall.State = InstallationState.IsProcessingAnalyzing;
                    }

                    try
                    {
                        LayerDescription clientLayer = LayerDescription.GetLayerDescriptionFromManifest(new FileInfo(Path.Combine(applicationPath, "Client",
                                                                                                           LayerDescription.PatchManifestName)));
                        if (clientLayer != null)
                        {
                            Version clientVersion = clientLayer.Version;
                            // The version joins the manifest's major, minor and build with the
                            // layer's own Revision, so version 5.2.1 and revision 40 give
                            // 5.2.1.40. A two-part manifest version has Build -1, which makes the
                            // Version constructor throw and the installation Unknown.
                            targetedInstall.Application.Version = new Version(clientVersion.Major, clientVersion.Minor, clientVersion.Build,
                                                                    clientLayer.Revision).ToString();
                            try
                            {
                                LayerDescription serviceLayer = LayerDescription.GetLayerDescriptionFromManifest(new FileInfo(Path.Combine(applicationPath, "Services",
                                                                                                                  LayerDescription.PatchManifestName)));
                                // -1 stands for a service revision that could not be read, whether
                                // the manifest is absent or reading it threw; this failure does
                                // not change State.
                                targetedInstall.ServiceRevision = serviceLayer == null ? -1 : serviceLayer.Revision;
                            }
                            catch (Exception)
                            {
                                targetedInstall.ServiceRevision = -1;
                            }
                        }
                        else
                        {
                            // A missing client manifest, like any exception in this block, leaves
                            // the installation Unknown, and the client version is then not
                            // updated.
                            targetedInstall.State = InstallationState.Unknown;
                        }
                    }
                    catch (Exception)
                    {
                        targetedInstall.State = InstallationState.Unknown;
                    }
                }
            }
        }
    }
}
