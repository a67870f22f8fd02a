/*
 * Refreshes the package information of the listed updates from the update provider in one batch
 * request and prunes the list. A connection failure returns an error result and leaves the list
 * untouched. Otherwise each returned package replaces the update's description, marks its
 * installations as outdated, or removes the update. Which one happens depends on whether the
 * package was found, is valid and was already downloaded. Invalid packages keep the title the
 * update showed before.
 */
using System;
using Lanlavik.UpdaterService.UpdateManager.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lanlavik.Data;
using Lanlavik.UpdaterService.Data;
using Lanlavik.UpdaterService.Helpers;
using Lanlavik.UpdaterService.UpdateManager;

namespace Lanlavik.UpdaterService.Helpers
{
    internal class PackageInformationProcessor : IPackageInformationProcessor
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        public SimpleBusinessResult UpdateAllPackageInformations(UpdateProviderFile FileRepository, List<ControllableUpdateDescription> updates)
        {
            var result = new SimpleBusinessResult();
            // ToDictionary throws ArgumentException if two updates share a FileId, so file ids
            // must be unique in the list.
            Dictionary<string, ControllableUpdateDescription> updatesDictionnary = updates.ToDictionary(u => u.DownloadDescription.FileId);
            var IdsPackage = updates.Select(u => u.DownloadDescription.FileId).ToList();
            PackageUpdateTransfers updatedPackagesInfo = FileRepository.GetUpdatedPackageDescriptions(IdsPackage);

            if (updatedPackagesInfo.HadConnectionIssues)
            {
                // ErrorId 1 marks a connection failure; the successful path returns the result
                // with no error set.
                result.ErrorId = 1;
                result.ErrorMessage = "Error while trying to establish a connection with the update server.";

                return result;
            }

            foreach (PackageUpdateTransfer updatedPackageInfo in updatedPackagesInfo.PackageUpdates)
            {
                ControllableUpdateDescription update;
                // The key is PackageId.ToString(), the lowercase hyphenated Guid form, and the
                // dictionary compares case-sensitively, so a FileId written otherwise finds no
                // match and its update is skipped.
                if (updatesDictionnary.TryGetValue(updatedPackageInfo.PackageId.ToString(), out update))
                {
                    try
                    {
                        // Runs before the assignment below because it reads the title from the
                        // update's current, not yet replaced, description.
                        PreserveOriginalPackageTitle(updatedPackageInfo, update);

                        // update PackageUpdateDescription info only if package has been found (or external package even if it's invalid)
                        if (updatedPackageInfo.PackageLocation != PackageLocation.NotFound)
                        {
                            update.PackageUpdateDescription = updatedPackageInfo.PackageUpdate;
                        }

                        // For NotFound the PackageUpdate is null, and the short-circuit keeps
                        // IsValid from being read. A missing or invalid package stays listed only
                        // if downloaded, with every installation shown as Different; otherwise the
                        // update is dropped. Removing it does not disturb the loop, which walks
                        // the returned transfers rather than this list.
                        if (updatedPackageInfo.PackageLocation == PackageLocation.NotFound || !updatedPackageInfo.PackageUpdate.IsValid)
                        {
                            if (update.DownloadDescription.AlreadyDownloaded)
                            {
                                // display this update as outdated because it was installed
                                update.Installations.ForEach(install => install.State = InstallationState.Different);
                            }
                            else
                            {
                                updates.Remove(update);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure on one package is logged to the thread's trace context and
                        // does not stop the remaining packages.
                        TraceAggregator.Current.WriteLine(string.Format("Erreur lors de la mise à jour des informations du paquet {0} : {1}", updatedPackageInfo?.PackageId.ToString() ?? "NULL", exception));

                        // Package non remontable : si il a été téléchargé on l'affiche
                        if (!update.DownloadDescription.AlreadyDownloaded)
                        {
                            updates.Remove(update);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// For an invalid package that replaces an existing description, converts the description
        /// to the external form, puts back the title from the current description, and converts it
        /// back; null, valid or first-seen packages are left as they are.
        /// </summary>
        private static void PreserveOriginalPackageTitle(PackageUpdateTransfer updatedPackageInfo, ControllableUpdateDescription update)
        {
            if (updatedPackageInfo.PackageUpdate == null)
            {
                return;
            }
            if (updatedPackageInfo.PackageUpdate.IsValid)
            {
                return;
            }
            if (update.PackageUpdateDescription == null)
            {
                return;
            }

            var description = DeploymentConverter.GetExternalSetupDescription(updatedPackageInfo.PackageUpdate.PackageDescription);
            description.Title = update.PackageUpdateDescription.PackageDescription.Title;
            updatedPackageInfo.PackageUpdate.PackageDescription = DeploymentConverter.GetSetupDescription(description);
        }
    }
}
