using System;
using Lanlavik.Data.Deployment;

namespace Lanlavik.UpdaterService.Data
{
    /// <summary>
    /// A patch package with the client and services revisions it brings.
    /// </summary>
    public class InternalPatchDescription : InternalPackageUpdateInfos
    {
        /// <summary>
        /// The package Id, read from the package description.
        /// </summary>
        public Guid? Id => PackageUpdateInformations?.PackageDescription?.Id;

        public LayerPatchDescription ClientDescription { get; set; }

        public LayerPatchDescription ServiceDescription { get; set; }
    }
}
