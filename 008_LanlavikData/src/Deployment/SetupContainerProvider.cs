/*
 * Turns a setup content path into package elements and writes them back out on restore, as the
 * provider registered under IdProviderForDescription. During generation, CreateElementOfContainer
 * reads a SetupProviderContext from the shared ProviderContext. It may add an INI stub element,
 * then adds either every file of a directory tree, through the recursive GenerateFilesInContainer,
 * or a single file. Each element's UsedValue holds its relative path. RestoreElementOfContainer
 * combines that path with the context's RestoreFolderPath, checks it with IsInsideFolder and
 * writes it as a new file.
 */
using System;
using System.IO;
using Lanlavik.Data.Package;
using Lanlavik.IO;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Provider de sauvegarde.
    /// </summary>
    public class SetupContainerProvider : ContainerProvider
    {
        /// <summary>
        /// Identifiant.
        /// </summary>
        public static readonly Guid IdProviderForDescription = new Guid("4899cdd0-9f00-4e09-aa5c-d30ff0185c2b");

        /// <summary>
        /// Création d'un conteneur.
        /// </summary>
        protected override void CreateElementOfContainer(Container containerGenerated)
        {
            // The context reaches this provider through its provider manager; a context of any
            // other type, or none at all, ends generation with a PackageException.
            var context = ProviderContext as SetupProviderContext;

            if (context == null)
            {
                throw new PackageException("Can't find a valid provider context for setup packages.");
            }

            // A null or empty content path makes this method add no elements at all, not even the
            // stub.
            if (!string.IsNullOrEmpty(context.GenerateContentPath))
            {
                //
                // Si le chemin de génération 
                // est un répertoire (A priori en phase de développement)
                // des éléments du provider sont ajoutés au package.
                //
                // Si ce n'est pas un répertoire il s'agit d'un le path vers la stl
                //

                // Creation du stub pour permettre d'installer directement le package.
                var dirInfo = new DirectoryInfo(context.GenerateContentPath);
                // Both infos are built on the same path so that the checks below can tell a folder
                // from a single file; when neither exists, only the stub is added, if it was
                // requested.
                var fileInfo = new FileInfo(context.GenerateContentPath);

                if (context.PrepareAutoextractPackage)
                {

                    // The stub is an INI document with one section holding three keys; each key is
                    // set to an empty string when the infos object or its value is null.
                    var stubSection = new IniSection("setup");

                    if (context.NativeSelfExtractorStubInfos != null)
                    {
                        stubSection.Set("ApplicationDescription", context.NativeSelfExtractorStubInfos.ApplicationDescription ?? String.Empty);
                        stubSection.Set("Command", context.NativeSelfExtractorStubInfos.CommandLine ?? String.Empty);
                        stubSection.Set("Version", context.NativeSelfExtractorStubInfos.Version ?? String.Empty);
                    }
                    else
                    {
                        stubSection.Set("ApplicationDescription", String.Empty);
                        stubSection.Set("Command", String.Empty);
                        stubSection.Set("Version", String.Empty);
                    }

                    var stubIni = new IniDocument();

                    stubIni.Sections.Add(stubSection);

                    using (var memStream = new MemoryStream())
                    {
                        stubIni.Save(memStream);

                        // Save leaves the first stream positioned at its end, so the bytes are
                        // copied into a fresh stream that starts at zero and whose Length gives
                        // the uncompressed size.
                        using (var stubStream = new MemoryStream(memStream.ToArray()))
                        {
                            var stubElement = Container.CreateElement(containerGenerated);
                            stubElement.ElementDescription.UncompressSize = stubStream.Length;
                            // The fixed name serves as both the element's path and its data key,
                            // so on restore it is written as that file at the top of the restore
                            // folder.
                            stubElement.ElementDescription.UsedValue = "NativeSelfExtractorStub.ini";
                            stubElement.ElementDescription.IdData = stubElement.ElementDescription.UsedValue;
                            stubElement.SetData(stubStream);
                        }
                    }
                }

                if (dirInfo.Exists)
                {
                    // A folder tree is walked recursively, and each file is stored under a path
                    // relative to this root.
                    GenerateFilesInContainer(containerGenerated, new DirectoryInfo(context.GenerateContentPath));
                }
                else if (fileInfo.Exists)
                {
                    var element = Container.CreateElement(containerGenerated);
                    element.ElementDescription.UncompressSize = fileInfo.Length;
                    // A single file is stored under its bare name, so on restore it lands directly
                    // in the restore folder.
                    element.ElementDescription.UsedValue = fileInfo.Name;
                    element.ElementDescription.IdData = fileInfo.Name;
                    using (var fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        element.SetData(fileStream);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every file of the folder first, then recurses into each subfolder, so at every
        /// level files come before subfolders; without a SetupProviderContext it adds nothing.
        /// </summary>
        private void GenerateFilesInContainer(Container containerGenerated, DirectoryInfo directory)
        {
            string relativePath = null;
            var context = ProviderContext as SetupProviderContext;

            if (context != null)
            {
                foreach (var fileInfo in directory.GetFiles())
                {
                    // The root's full path, with trailing separators removed, is replaced by a
                    // dot: for root C:\pkg and file C:\pkg\bin\a.dll this gives .\bin\a.dll, and a
                    // file directly in the root gives .\a.dll.
                    relativePath = Path.Combine(directory.FullName.Replace(Path.GetFullPath(context.GenerateContentPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), "."), fileInfo.Name);
                    var element = Container.CreateElement(containerGenerated);
                    element.ElementDescription.UncompressSize = fileInfo.Length;
                    element.ElementDescription.UsedValue = relativePath;
                    // Using the relative path as IdData keys each file's data by its place in the
                    // tree.
                    element.ElementDescription.IdData = relativePath;
                    using (var fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        element.SetData(fileStream);
                    }
                }
                foreach (var subDir in directory.GetDirectories())
                {
                    GenerateFilesInContainer(containerGenerated, subDir);
                }
            }
        }

        /// <summary>
        /// Restauration d'un conteneur.
        /// </summary>
        protected override void RestoreElementOfContainer(Container containerParent)
        {
            // Restore reads its destination from the same shared context that generation used for
            // its source.
            var context = ProviderContext as SetupProviderContext;
            var folderDestination = new DirectoryInfo(context.RestoreFolderPath);
            var destinationFileInfo = default(FileInfo);
            var destinationDirectoryInfo = default(DirectoryInfo);

            foreach (Element element in containerParent.Elements)
            {
                // Path.Combine of C:\out and .\bin\a.dll gives C:\out\.\bin\a.dll, and FullName
                // folds it to C:\out\bin\a.dll before the containment check.
                destinationFileInfo = new FileInfo(Path.Combine(folderDestination.FullName, element.ElementDescription.UsedValue));
                // A stored path such as ..\x would resolve outside the restore folder, and that
                // element stops the whole restore with a PackageException.
                if (!IsInsideFolder(folderDestination, destinationFileInfo))
                {
                    throw new PackageException("The package element path is outside of the restore folder.");
                }
                destinationDirectoryInfo = destinationFileInfo.Directory;
                if (!destinationDirectoryInfo.Exists)
                {
                    // Create also makes any missing parent folders, so nested relative paths
                    // restore without prior setup.
                    destinationDirectoryInfo.Create();
                }

                // CreateNew throws an IOException when the file already exists, so restoring over
                // earlier output fails rather than overwriting it.
                using (var fileStream = new FileStream(destinationFileInfo.FullName, FileMode.CreateNew, FileAccess.Write))
                {
                    element.GetData(fileStream);
                }
            }
        }

        /// <summary>
        /// Appends one separator to the folder path so that a sibling such as C:\out2\x is not
        /// taken as inside C:\out; the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(DirectoryInfo folder, FileInfo file)
        {
            var basePath = folder.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return file.FullName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
