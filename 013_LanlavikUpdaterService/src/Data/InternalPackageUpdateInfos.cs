/*
 * Bundles a package update found for a client with where its file can be fetched and the
 * transaction it belongs to, and converts that bundle into the external SetupDescriptionV1 form.
 * The extension copies the package's SetupDescription field by field and casts its enums to int.
 * It then fills the OS-version, sub-package and property collections and adds the file location as
 * one string. A null bundle, or one without package information, yields null instead of an
 * exception.
 */
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;
using Lanlavik.UpdaterService.UpdateManager;
using System.Collections.Generic;

namespace Lanlavik.UpdaterService.Data
{

    public class InternalPackageUpdateInfos
    {
        public PackageUpdate PackageUpdateInformations { get; set; }

        public UpdateFileLocation FileLocation { get; set; }

        /// <summary>
        /// Identifier of the transaction this update belongs to; it is carried along and not read
        /// by the conversion below.
        /// </summary>
        public string TransactionId { get; set; }
    }

    public class UpdateFileLocation
    {
        public string Address { get; set; }

        public FileTransferProtocol Protocol { get; set; }
    }

    public static class InternalPackageUpdateInfosHelper
    {
        public static SetupDescriptionV1 GetExternalSetupDescription(this InternalPackageUpdateInfos packageInfos)
        {
            if (packageInfos == null || packageInfos.PackageUpdateInformations == null)
            {
                return null;
            }

            // PackageDescription is read without a null check, so it must be set whenever
            // PackageUpdateInformations is.
            SetupDescription setupDescription = packageInfos.PackageUpdateInformations.PackageDescription;
            var externalSetupDescription = new SetupDescriptionV1
                                           {
                                               FullSetup = setupDescription.FullSetup,
                                               Id = setupDescription.Id.Value,
                                               Information = setupDescription.Information,
                                               Title = setupDescription.Title,
                                               PackageDataType = (int)setupDescription.PackageDataType,
                                               Platform = (int)setupDescription.Platform,
                                               UpdateType = (int)setupDescription.UpdateType,
                                               ValidityMaxDate = setupDescription.ValidityMaxDate,
                                               ValidityMinDate = setupDescription.ValidityMinDate,
                                               Version = setupDescription.Version,
                                               VersionMax = setupDescription.VersionMax,
                                               VersionMin = setupDescription.VersionMin,
                                               IsGenerated = setupDescription.IsGenerated
                                           };

            foreach (string clientOsVersion in setupDescription.OSVersions)
            {
                externalSetupDescription.OSVersions.Add(clientOsVersion);
            }

            // Nested packages go through DeploymentConverter rather than this method, since they
            // are bare SetupDescription values without a file location or properties.
            foreach (SetupDescription sub in setupDescription.PackagesDescriptions)
            {
                externalSetupDescription.PackagesDescriptions.Add(DeploymentConverter.GetExternalSetupDescription(sub));
            }

            if (packageInfos.FileLocation != null)
            {
                // Concatenating the enum uses its member name, so the value reads as the protocol
                // name, a colon, then the address; without a FileLocation the field is left unset.
                externalSetupDescription.FileLocationServiceDeployment = packageInfos.FileLocation.Protocol + ":" +
                                                                         packageInfos.FileLocation.Address;
            }

            // Properties are copied only when the collection is non-null and non-empty, so an
            // absent property set leaves the target's collection untouched.
            if (EnumerableHelper.IsNotNullOrEmpty(packageInfos.PackageUpdateInformations.Properties))
            {
                foreach (KeyValuePair<string, string> property in packageInfos.PackageUpdateInformations.Properties)
                {
                    externalSetupDescription.Properties.Add(property.Key, property.Value);
                }
            }

            return externalSetupDescription;
        }
    }
}
