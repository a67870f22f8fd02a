/*
 * Describes the outcome of asking for the latest information on packages. One
 * PackageUpdateTransfer per package says whether it was found on the server, locally or not at
 * all. One PackageUpdateTransfers per request either holds those results or flags a connection
 * failure. Both types are built only through their static factories, which set the fields
 * consistently for each case at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.Helpers;

namespace Lanlavik.UpdaterService.Data
{
    public class PackageUpdateTransfer
    {
        public Guid PackageId { get; }

        public PackageUpdate PackageUpdate { get; set; }

        public PackageLocation PackageLocation { get; set; }

        /// <summary>
        /// Private so that the factories below are the only way to pair a location with a package;
        /// PackageNotFound is the only one that leaves PackageUpdate null.
        /// </summary>
        private PackageUpdateTransfer(Guid packageId, PackageUpdate packageUpdate, PackageLocation packageLocation = PackageLocation.NotFound)
        {
            PackageId = packageId;
            PackageUpdate = packageUpdate;
            PackageLocation = packageLocation;
        }

        public static PackageUpdateTransfer PackageNotFound(Guid packageId)
        {
            return new PackageUpdateTransfer(packageId, null, PackageLocation.NotFound);
        }

        public static PackageUpdateTransfer PackageFoundOnServer(PackageUpdate packageUpdate)
        {
            Requires.NotNull(packageUpdate, nameof(packageUpdate));
            // The id is taken from the package's own description, so PackageDescription and its Id
            // must be set.
            return new PackageUpdateTransfer(packageUpdate.PackageDescription.Id.Value, packageUpdate, PackageLocation.Server);
        }

        public static PackageUpdateTransfer PackageFoundLocally(PackageUpdate packageUpdate)
        {
            Requires.NotNull(packageUpdate, nameof(packageUpdate));
            return new PackageUpdateTransfer(packageUpdate.PackageDescription.Id.Value, packageUpdate, PackageLocation.Local);
        }
    }

    public class PackageUpdateTransfers
    {
        public bool HadConnectionIssues { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")] 
        public List<PackageUpdateTransfer> PackageUpdates { get; }

        private PackageUpdateTransfers(bool hadConnectionIssues, List<PackageUpdateTransfer> packageUpdates)
        {
            HadConnectionIssues = hadConnectionIssues;
            PackageUpdates = packageUpdates;
        }

        public static PackageUpdateTransfers NewWithConnectionIssues()
        {
            // With connection issues PackageUpdates is null, so callers must test
            // HadConnectionIssues before iterating the list.
            return new PackageUpdateTransfers(true, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")] 
        public static PackageUpdateTransfers NewReturnedCorrectly(List<PackageUpdateTransfer> results)
        {
            return new PackageUpdateTransfers(false, results);
        }
    }
}
