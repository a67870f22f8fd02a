/*
 * Builds and extracts setup packages by driving a ContainerProviderManager with a
 * SetupProviderContext and a fixed registry of two providers. CreatePackage flattens the OS
 * version list into a business info and adds the setup container to the description. It then
 * generates the package in a temporary folder beside the target and moves it into place.
 * ExtractPackage and GetDescription read the description back, split the OS list again and restore
 * the files into a folder. Both directions share the static registry, which the manager uses to
 * turn provider ids into types.
 */
using Lanlavik.Data.Package;
using System;
using System.Collections.Generic;
using System.IO;

namespace Lanlavik.Data.Deployment
{
    public static class SetupPackageHelper
    {
        //Instance registration...
        static Dictionary<String, String> _registeredProviders;

        /// <summary>
        /// The registry maps id strings to assembly-qualified type names; the first key equals
        /// SetupContainerProvider.IdProviderForDescription, and the manager matches keys regardless
        /// of case.
        /// </summary>
        static SetupPackageHelper()
        {
            if (_registeredProviders == null)
            {
                String myAssemblyName = "ZALNETRO.Data";

                _registeredProviders = new Dictionary<string, string>
                    {
                        {"4899cdd0-9f00-4e09-aa5c-d30ff0185c2b", String.Format("Lanlavik.Data.Deployment.SetupContainerProvider,{0}", myAssemblyName)},
                        {"E423AF7C-FC2D-11d2-B126-00805FC73204", String.Format("Lanlavik.Data.Package.ContainerRootProvider,{0}", myAssemblyName)}
                    };
            }
        }

        /// <summary>
        /// Joins OSVersions with semicolons into the business info stored under OSVersionsGuid,
        /// adding that info when it is missing: A and B give A;B, and an empty list gives an empty
        /// string.
        /// </summary>
        private static SetupDescription PrepareDescriptionForCreation(SetupDescription description)
        {
            var osVersionsValue = new System.Text.StringBuilder();
            var BusinessInfoOS = description.GetBusinessInfo(SetupDescription.OSVersionsGuid);

            if (BusinessInfoOS == null)
            {
                BusinessInfoOS = new BusinessInfo(SetupDescription.OSVersionsGuid, "ListOS");
                description.AddBusinessInfo(BusinessInfoOS);
            }

            var bansiItem = description.OSVersions;
            foreach (var osVersion in bansiItem)
            {
                if (osVersionsValue.Length > 0)
                {
                    osVersionsValue.Append(";");
                }
                osVersionsValue.Append(osVersion);
            }

            BusinessInfoOS.Value = osVersionsValue.ToString();

            return description;
        }

        /// <summary>
        /// Reverses the join: A;B adds A and B to OSVersions, while a missing or empty value adds
        /// nothing.
        /// </summary>
        private static SetupDescription PrepareDescriptionForExtraction(SetupDescription description)
        {
            var info = description.GetBusinessInfoValue(SetupDescription.OSVersionsGuid);
            if (!string.IsNullOrEmpty(info))
            {
                var os = info.Split(';');
                foreach (var item in os)
                {
                    description.OSVersions.Add(item);
                }
            }
            return description;
        }

        public static void CreatePackage(SetupDescription description, string contentPath, string packageFilePath)
        {
            CreatePackage(description, contentPath, packageFilePath, null, null);
        }

        /// <summary>
        /// A non-empty execStub makes the setup provider add the INI stub element built from
        /// setupProviderInfos; with a null or empty execStub, no stub element is added.
        /// </summary>
        public static void CreatePackage(SetupDescription description, string contentPath, string packageFilePath, string execStub, PackageExecutionInfos setupProviderInfos)
        {
            Requires.NotNull(description, "description");

            // An existing target is refused before any folder is created.
            if (System.IO.File.Exists(packageFilePath))
            {
                throw new System.NotSupportedException("Le fichier de destination existe déjà.");
            }
                
            var generatedPackage = default(FileInfo);
            var providerManager = new ContainerProviderManager(_registeredProviders);
            var context = new SetupProviderContext();
            var setupProvider = new ContainerDescription(SetupContainerProvider.IdProviderForDescription);
            // The working folder gets a random name without extension inside the target's own
            // folder, and the finally block removes it whatever happens.
            var packageFileSource = new DirectoryInfo(
                Path.Combine(
                    Path.GetDirectoryName(packageFilePath),
                    Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) // Nommage en 8.3
                    )
                );

            // Création du répertoire.
            if (!packageFileSource.Exists)
            {
                packageFileSource.Create();
            }

            // Indique que le provider SETUP doit être géré !
            description.AddContainerDescription(setupProvider);

            // The context carries the content path and stub settings to SetupContainerProvider
            // through the manager's ProviderContext.
            context.GenerateContentPath = contentPath;
            context.NativeSelfExtractorStubInfos = setupProviderInfos;
            context.PrepareAutoextractPackage = !string.IsNullOrEmpty(execStub);

            providerManager.ProviderContext = context;

            try
            {
                // The manager returns the path of the generated file inside the working folder,
                // and that file is then moved to the requested target.
                generatedPackage = new FileInfo(providerManager.GenerateContainer(PrepareDescriptionForCreation(description), packageFileSource.FullName, execStub));

                if (generatedPackage.Exists)
                {
                    generatedPackage.MoveTo(packageFilePath);
                }
            }
            catch (IOException)
            {
                // En cas d'erreur ...on supprime le package généré ...
                if (generatedPackage != null)
                {
                    // generatedPackage is only set once generation returns, so a failure inside
                    // generation skips this branch; partial output is then removed by the
                    // recursive delete in finally.
                    generatedPackage.Refresh();
                    if (generatedPackage.Exists)
                    {
                        generatedPackage.Delete();
                    }
                }
                throw;
            }
            finally
            {
                packageFileSource.Refresh();
                if (packageFileSource.Exists)
                {
                    packageFileSource.Delete(true);
                }
            }
        }

        public static SetupDescription ExtractPackage(String packageFileName, String destinationFolder)
        {
            var directoryDestination = new DirectoryInfo(destinationFolder);
            var providerManager = new ContainerProviderManager(_registeredProviders);
            // The description is read from the package first, so the restore uses the OS list
            // rebuilt by PrepareDescriptionForExtraction, and that same description is returned to
            // the caller.
            var rootDescriptionPackage = GetDescription(packageFileName);
            var context = new SetupProviderContext { RestoreFolderPath = destinationFolder };

            providerManager.ProviderContext = context;

            // Remembers whether this call created the folder, so that an IOException removes only
            // a folder made here and never one that already existed.
            var destinationCreated = !directoryDestination.Exists;
            if (destinationCreated)
            {
                directoryDestination.Create();
            }

            try
            {
                providerManager.RestoreContainer(rootDescriptionPackage, packageFileName);
                return rootDescriptionPackage;
            }
            catch (IOException)
            {
                Lanlavik.Diagnostics.Trace.WriteLine("Erreur lors de la décompression du package!");
                directoryDestination.Refresh();
                if (destinationCreated && directoryDestination.Exists)
                {
                    directoryDestination.Delete(true);
                }
                throw;
            }
        }

        public static SetupDescription GetDescription(String packageFilePath)
        {
            SetupDescription result = null;
            var description = ContainerRootHelper.LoadDescriptionFromPackage(packageFilePath);
            if (description != null)
            {
                // Returns null when the package version cannot be read; otherwise it wraps the
                // root description in a SetupDescription and refills its OS list.
                result = PrepareDescriptionForExtraction(new SetupDescription(description));
            }

            return result;
        }
    }
}
