/*
 * Packs a single file or a directory tree into a setup container, and writes a container's
 * elements back to disk. CreateElementOfContainer reads the SetupProviderContext set on the
 * provider. It can first add an in-memory INI element describing the self-extracting stub. It then
 * adds one element for a single file, or one element per file found recursively by
 * GenerateFilesInContainer. Each element's UsedValue and IdData hold the path the content gets on
 * restore. RestoreElementOfContainer combines those paths with RestoreFolderPath and writes each
 * element's data to a new file.
 */
using System;
using System.IO;
using Lanlavik.IO;
using Lanlavik.Data.Package;
using SetupType = Lanlavik.Data.Package.Container;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Provider pour la (dé)compression des packages d'application.
    /// </summary>
    public class SetupContainerProvider : ContainerProvider
    {
        #region Public constants
        /// <remarks>
        /// <![CDATA[
        /// static const GUID ID_PROVIDER_XML_FILE =
        /// { 0x4899cdd0, 0x9f00, 0x4e09, { 0xaa, 0x5c, 0xd3, 0x0f, 0xf0, 0x18, 0x5c, 0x2b } };
        /// ]]>
        /// </remarks>
        public static readonly Guid IdProviderForDescription = new Guid("4899cdd0-9f00-4e09-aa5c-d30ff0185c2b");
        #endregion

        #region Methods (Override)

        /// <summary>
        /// Cette méthode doit créer l'élément de conteneur associé au contenu du fichier ou du répertoire.
        /// </summary>
        /// <param name="containerGenerated">conteneur généré.</param>
        protected override void CreateElementOfContainer(Container containerGenerated)
        {
            // The provider only works with a SetupProviderContext; any other context type, or
            // none, ends in a PackageException.
            SetupProviderContext providerContext = ProviderContext as SetupProviderContext;

            if (providerContext == null)
            {
                throw new PackageException("Can't find a valid provider context for setup packages.");
            }

            // With an empty GenerateContentPath the method adds nothing at all, not even the stub
            // element.
            if (!string.IsNullOrEmpty(providerContext.GenerateContentPath))
            {
                // On met dans le conteneur le contenu de la cible
                DirectoryInfo directory = new DirectoryInfo(providerContext.GenerateContentPath);
                // Both objects wrap the same path; whichever exists picks the branch below, and
                // when neither exists only the stub element, if any, is added.
                FileInfo file = new FileInfo(providerContext.GenerateContentPath);

                // The stub element is created before any content element, so it comes first in the
                // container.
                if (providerContext.PrepareAutoextractPackage)
                {
                    // On ajoute le fichier permettant le démarage rapide de l'application dans le package
                    IniSection section = new IniSection("setup");

                    // The three keys are always written, empty when no stub infos are given, so
                    // the INI always has the same shape.
                    if (providerContext.NativeSelfExtractorStubInfos != null)
                    {
                        section.Set("ApplicationDescription", providerContext.NativeSelfExtractorStubInfos.ApplicationDescription ?? string.Empty);
                        section.Set("Command", providerContext.NativeSelfExtractorStubInfos.CommandLine ?? string.Empty);
                        section.Set("Version", providerContext.NativeSelfExtractorStubInfos.Version ?? string.Empty);
                    }
                    else
                    { 
                        section.Set("ApplicationDescription", string.Empty);
                        section.Set("Command", string.Empty);
                        section.Set("Version", string.Empty);
                    }

                    // The section is serialized into memory instead of a temporary file on disk.
                    IniDocument document = new IniDocument();
                    document.Sections.Add(section);

                    using (var ms = new MemoryStream())
                    {
                        document.Save(ms);

                        // After Save the first stream is positioned at its end; a second stream
                        // over the saved bytes starts at position 0 and its Length equals the INI
                        // size recorded below.
                        using (Stream msr = new MemoryStream(ms.ToArray()))  
                        {
                            Element elt = SetupType.CreateElement(containerGenerated);

                            elt.ElementDescription.UncompressSize = msr.Length;
                            // The stub file name serves both as the restore path and as the data
                            // id, so it is restored at the root of the restore folder.
                            elt.ElementDescription.UsedValue = DeploymentConst.NativeStubFile;
                            elt.ElementDescription.IdData = elt.ElementDescription.UsedValue;
                            elt.SetData(msr);
                        }
                    }
                }

                if (directory.Exists)
                {
                    // A fresh DirectoryInfo for the root starts the recursive walk.
                    this.GenerateFilesInContainer(containerGenerated, new DirectoryInfo(providerContext.GenerateContentPath));
                }
                else if (file.Exists)
                {
                    Element elt = SetupType.CreateElement(containerGenerated);

                    elt.ElementDescription.UncompressSize = file.Length;
                    // A single file is stored under its bare name, so on restore it lands directly
                    // in the restore folder.
                    elt.ElementDescription.UsedValue = file.Name;
                    elt.ElementDescription.IdData = file.Name;

                    using (Stream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        elt.SetData(fs);
                    }
                }
            }
        }

        /// <summary>
        /// Gera un contenu du répertoire ou du fichier associé à l'élément de conteneur.
        /// </summary>
        /// <param name="containerGenerated">conteneur généré.</param>
        /// <param name="directory">Répertoire d'un conteneur.</param>
        private void GenerateFilesInContainer(Container containerGenerated, DirectoryInfo directory)
        {
            string transformedPath = null;
            SetupProviderContext providerContext = ProviderContext as SetupProviderContext;

            if (providerContext != null)
            {
                FileInfo[] files = directory.GetFiles();
                foreach (FileInfo file in files)
                {
                    // For example, with GenerateContentPath "C:\src\" the trimmed root is
                    // "C:\src"; in directory "C:\src\bin" the replace gives ".\bin", and file
                    // a.dll becomes ".\bin\a.dll". Files in the root itself get ".\a.dll".
                    transformedPath = System.IO.Path.Combine(directory.FullName.Replace(Path.GetFullPath(providerContext.GenerateContentPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), "."), file.Name);

                    Element elt = SetupType.CreateElement(containerGenerated);

                    elt.ElementDescription.UncompressSize = file.Length;
                    elt.ElementDescription.UsedValue = transformedPath;
                    elt.ElementDescription.IdData = transformedPath;

                    using (Stream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        elt.SetData(fs);
                    }
                }

                // Files of a directory are added before the recursion into its subdirectories, so
                // the element order is depth-first.
                DirectoryInfo[] directories = directory.GetDirectories();
                foreach (DirectoryInfo subDirectory in directories)
                {
                    this.GenerateFilesInContainer(containerGenerated, subDirectory);
                }
            }
        }

        /// <summary>
        /// Cette méthode doit restorer l'élément de conteneur associé vers le fichier ou le répertoire.
        /// </summary>
        protected override void RestoreElementOfContainer(Container containerParent)
        {
            string path = (ProviderContext as SetupProviderContext).RestoreFolderPath;
            DirectoryInfo directory = new DirectoryInfo(path);
            DirectoryInfo directoryDst = null;
            string basePath = directory.FullName;

            // The trailing separator makes the prefix check below stop at a folder boundary:
            // without it, "C:\output\x" would pass for a restore folder "C:\out".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            foreach (Element elt in containerParent.Elements)
            {
                // FileInfo normalizes the combined path, so an entry such as "..\x.dll" resolves
                // into the parent of the restore folder and is caught by the check below.
                FileInfo file = new FileInfo(Path.Combine(directory.FullName, elt.ElementDescription.UsedValue));

                if (!file.FullName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("The package element path is outside of the restore folder: " + elt.ElementDescription.UsedValue);
                }

                directoryDst = file.Directory;
                if (!directoryDst.Exists)
                {
                    // Create also builds any missing intermediate directories of nested entries.
                    directoryDst.Create();
                }

                // FileMode.CreateNew throws an IOException when the file already exists, so
                // restoring over existing files fails instead of overwriting them.
                using (Stream fs = new FileStream(file.FullName, FileMode.CreateNew, FileAccess.Write))
                {
                    elt.GetData(fs);
                }
            }
        }
        #endregion
    }
}
