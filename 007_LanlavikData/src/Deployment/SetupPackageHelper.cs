/*
 * Builds and reads deployment package files through ContainerProviderManager, using a provider
 * table filled once by the static constructor. CreatePackage flattens OSVersions into a
 * semicolon-joined business info and attaches a container description handled by
 * SetupContainerProvider. It then generates the package in a temporary folder beside the target
 * and moves the result into place. GetDescription loads a package's root description and splits
 * that business info back into OSVersions. ExtractPackage relies on it and restores the content
 * into a destination folder. Paths and stub options reach the provider only through the
 * SetupProviderContext set on the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lanlavik.Diagnostics;
using Lanlavik.Data.Package;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Permet de manipuler les packages de déploiement.
    /// </summary>
    public static class SetupPackageHelper
    {
        /// <summary>
        /// Maps provider ids, as strings, to the type names the manager is given for each kind of
        /// container node.
        /// </summary>
        private static Dictionary<string, string> _registeredProviders;

        static SetupPackageHelper()
        {
            if (_registeredProviders == null)
            {
                _registeredProviders = new Dictionary<string, string>();
                // The first id equals SetupContainerProvider.IdProviderForDescription, used for
                // the content node. The second equals the IdProvider set by the SetupDescription
                // constructors for the root node.
                _registeredProviders.Add("4899cdd0-9f00-4e09-aa5c-d30ff0185c2b", "Lanlavik.Data.Deployment.SetupContainerProvider,ZALNETRO.Data");
                _registeredProviders.Add("E423AF7C-FC2D-11d2-B126-00805FC73204", "Lanlavik.Data.Package.ContainerRootProvider,ZALNETRO.Data");
            }
        }

        /// <summary>
        /// Copies OSVersions into a business info before generation, because that collection is not
        /// itself a business info.
        /// </summary>
        private static SetupDescription PrepareDescriptionForCreation(SetupDescription description)
        {
            BusinessInfo bizInfo = null;
            StringBuilder oss = new StringBuilder();

            bizInfo = description.GetBusinessInfo(SetupDescription.OSVersionsGuid);

            // The business info is created when missing and reused otherwise; its value is
            // overwritten below, so repeated calls do not accumulate entries.
            if (bizInfo == null)
            {
                bizInfo = new BusinessInfo(SetupDescription.OSVersionsGuid, "ListOS");
                description.AddBusinessInfo(bizInfo);
            }

            foreach (string os in description.OSVersions)
            {
                if (oss.Length > 0)
                {
                    oss.Append(";");
                }

                oss.Append(os);
            }

            bizInfo.Value = oss.ToString();

            return description;
        }

        private static SetupDescription PrepareDescriptionForExtraction(SetupDescription description)
        {
            string ossValue = description.GetBusinessInfoValue(SetupDescription.OSVersionsGuid);

            if (!string.IsNullOrEmpty(ossValue))
            {
                string[] oss = ossValue.Split(new char[] { ';' });

                foreach (string os in oss)
                {
                    description.OSVersions.Add(os);
                }
            }

            return description;
        }

        /// <summary>
        /// Creates the package.
        /// </summary>
        /// <param name="description">Description.</param>
        /// <param name="contentPath">Content path.</param>
        /// <param name="packageFilePath">Package file path.</param>
        public static void CreatePackage(SetupDescription description, string contentPath, string packageFilePath)
        {
            SetupPackageHelper.CreatePackage(description, contentPath, packageFilePath, null, null);
        }

        /// <summary>
        /// Creates the package.
        /// </summary>
        /// <param name="description">Description.</param>
        /// <param name="contentPath">Content path.</param>
        /// <param name="packageFilePath">Package file path.</param>
        /// <param name="execStub">Archive d'exécution sans setuper</param>
        /// <param name="setupProviderInfos">Itformation d'exécution des packages autonomes</param>
        public static void CreatePackage(SetupDescription description, string contentPath, string packageFilePath, string execStub, PackageExecutionInfos setupProviderInfos)
        {
            Requires.NotNull(description, "description");

            // An existing destination is never overwritten; the call fails before any temporary
            // folder is created.
            if (File.Exists(packageFilePath))
            {
                throw new NotSupportedException("Le fichier de destination existe déjà.");
            }

            FileInfo result = null;

            ContainerProviderManager mgr = new ContainerProviderManager(_registeredProviders);
            SetupProviderContext providerContext = new SetupProviderContext();

            ContainerDescription regKeyNode = new ContainerDescription(SetupContainerProvider.IdProviderForDescription);
            // GetRandomFileName returns a name with an extension; dropping it gives a plain folder
            // name in the same directory as the target package.
            DirectoryInfo tempDirectory = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(packageFilePath), Path.GetFileNameWithoutExtension(Path.GetRandomFileName())));
            
            if (!tempDirectory.Exists)
            {
                tempDirectory.Create();
            }

            // The content node is added to the caller's description object, so the caller sees
            // this change after the call.
            description.AddContainerDescription(regKeyNode);

            providerContext.GenerateContentPath = contentPath;
            providerContext.NativeSelfExtractorStubInfos = setupProviderInfos;
            // The stub INI element is only added when an executable stub path is given; the same
            // path is also handed to GenerateContainer.
            providerContext.PrepareAutoextractPackage = !string.IsNullOrEmpty(execStub);

            mgr.ProviderContext = providerContext;

            try
            {
                // GenerateContainer returns the path of the file it produced inside the temporary
                // folder.
                result = new FileInfo(
                    mgr.GenerateContainer(
                            PrepareDescriptionForCreation(description),
                            tempDirectory.FullName,
                            execStub));

                if (result.Exists)
                {
                    result.MoveTo(packageFilePath);
                }
            }
            catch (IOException)
            {
                // Delete the temp file 
                if (result != null)
                {
                    // Refresh is needed because FileInfo caches Exists from its earlier state.
                    result.Refresh();
                    if (result.Exists)
                    {
                        result.Delete();
                    }
                }

                // Only IOException triggers the removal of the generated file; other exceptions
                // propagate, leaving cleanup to the finally block.
                throw;
            }
            finally
            {
                // The finally block runs on success and failure alike. On success the package has
                // already been moved out, so only leftovers are deleted with the folder.
                tempDirectory.Refresh();
                if (tempDirectory.Exists)
                {
                    tempDirectory.Delete(true);
                }
            }
        }

        /// <summary>
        /// Extraits the package.
        /// </summary>
        /// <param name="packageFileName">Fichier de package.</param>
        /// <param name="destinationFolder">Fichier de destination.</param>
        public static SetupDescription ExtractPackage(string packageFileName, string destinationFolder)
        {
            DirectoryInfo folder = new DirectoryInfo(destinationFolder);

            ContainerProviderManager mgr = new ContainerProviderManager(_registeredProviders);
            // GetDescription already splits the OS list into OSVersions.
            SetupDescription packageDescription = GetDescription(packageFileName);

            SetupProviderContext providerContext = new SetupProviderContext();

            providerContext.RestoreFolderPath = destinationFolder;
            mgr.ProviderContext = providerContext;

            // This flag records whether this call creates the destination, so cleanup never
            // deletes a folder that existed before.
            bool folderCreated = !folder.Exists;
            if (!folder.Exists)
            {
                folder.Create();
            }

            try
            {
                mgr.RestoreContainer(packageDescription, packageFileName);
                return packageDescription;
            }
            catch (IOException)
            {
                Trace.WriteLine("Erreur lors de la décompression du package!", TraceLevel.Info);
                
                folder.Refresh();
                if (folderCreated && folder.Exists)
                {
                    // The destination folder is removed on failure only when this extraction
                    // created it.
                    folder.Delete(true);
                }

                // The exception is rethrown after the trace and cleanup, so callers still see the
                // original error.
                throw;
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="packageFilePath">The package file path.</param>
        /// <returns>Description du package</returns>
        public static SetupDescription GetDescription(string packageFilePath)
        {
            // Stays null when no root description can be loaded from the package.
            SetupDescription setupDesc = null;
            ContainerRootDescription description = ContainerRootHelper.LoadDescriptionFromPackage(packageFilePath);

            if (description != null)
            {
                // Wraps the base description so the typed properties of SetupDescription read its
                // business infos.
                setupDesc = PrepareDescriptionForExtraction(new SetupDescription(description));
            }

            return setupDesc;
        }
    }
}
