/*
 * Reads and writes a package stored as a file set (an archive-like set of named entries) on a
 * stream, and saves the whole package in one pass when it is closed. A constructor opens the
 * stream, and LoadPackage reads the version from the archive comment to pick a writer for a new
 * package or a reader for an existing one. Element and other callers then move element data in and
 * out through LoadDataElement and SaveDataElement, keyed by each description's IdData. Close is
 * reached through DisposeManagedResources, and if the package changed and a ContainerRoot is
 * attached, it checks every element, adds the SL entry, the serialized description and the version
 * comment, then saves. Afterwards the root, writer, reader and stream are all released, so the
 * instance cannot be used again.
 */
#region Directives
using System;
using System.IO;
using Lanlavik.IO;
using System.Text;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Defines an helper of serialization.
    /// </summary>
    public class ContainerRootSerializer : ContainerRootSerializerBase
    {
        /// <summary>
        /// Pattern for generated entry names; the number is the writer's file count plus one.
        /// </summary>
        const string FormatIdElement = "DataElement_{0}";

        /// <summary>
        /// Key that marks the version line inside the archive comment, written as
        /// "Version=major.minor;".
        /// </summary>
        const string NameEntryVersion = "Version";

        /// <summary>
        /// True only for the path constructors, which open the FileStream themselves; for a
        /// caller's stream it keeps its default of false, so Close leaves that stream open.
        /// </summary>
        readonly bool _isOwnedStreamPackage;

        /// <summary>
        /// Kept only when LoadPackage accepted a version; Close passes it to SaveVersion and
        /// disposes it if owned.
        /// </summary>
        Stream _containerStream;
        /// <summary>
        /// At most one of the writer and reader is set by LoadPackage: the writer for a created
        /// package, the reader for an opened one.
        /// </summary>
        IFileSetWriter _fileSetWrite;
        IFileSetReader _fileSetReader;

        /// <summary>
        /// When not empty, Close saves through SaveSfx with this stub instead of a plain Save.
        /// </summary>
        readonly string _execStub;

        #region Constructors
        /// <summary>
        /// The default constructor of the helper of packet.
        /// </summary>
        /// <param name="path">The path where the serialization will be performed.</param>
        public ContainerRootSerializer(string path)
            : this(path, null)
        {
            // Nothing
        }

        /// <summary>
        /// The default constructor of the helper of packet.
        /// </summary>
        /// <param name="path">The path where the serialization will be performed.</param>
        /// <param name="execStub">The full path for a file exec the stub binary to insert before the package.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ContainerRootSerializer(string path, string execStub)
        {
            // Set before LoadPackage runs so the field is ready, though loading itself never reads
            // it.
            _execStub = execStub;

            // An empty path is rejected as well as a null one.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path", "The file's name can not be void.");
            }

            _isOwnedStreamPackage = true;
            // An existing file is opened read-only; a missing one is created read-write, which
            // makes LoadPackage choose the writer.
            FileMode fileMode = FileMode.Open;
            FileAccess fileAccess = FileAccess.Read;

            if (!File.Exists(path))
            {
                fileMode = FileMode.Create;
                fileAccess = FileAccess.ReadWrite;
            }
            
            // LoadPackage takes ownership of the new FileStream: it keeps it as the container
            // stream or disposes it.
            try
            {
                LoadPackage(new FileStream(path, fileMode, fileAccess), fileMode, fileAccess);
            }
            catch (IOException)
            {
                // If opening fails for I/O, security or access reasons, no exception escapes; the
                // serializer is left with no stream, reader or writer, so later data calls throw.
                _fileSetWrite = null;
                _fileSetReader = null;
                _containerStream = null;
            }
            catch (System.Security.SecurityException)
            {
                _fileSetWrite = null;
                _fileSetReader = null;
                _containerStream = null;
            }
            catch (UnauthorizedAccessException)
            {
                _fileSetWrite = null;
                _fileSetReader = null;
                _containerStream = null;
            }
        }

        /// <summary>
        /// The default constructor of the helper of packet.
        /// </summary>
        /// <param name="streamPackage">A <see cref="Stream"/> accessible in writing.</param>
        /// <param name="execStub">The full path for a file exec the stub binary to insert before the package.</param>
        public ContainerRootSerializer(Stream streamPackage, string execStub) : base(streamPackage)
        {
            // The base constructor has already called LoadPackage by this point, so LoadPackage
            // must not depend on this field.
            _execStub = execStub;
        }

        public ContainerRootSerializer(Stream streamPackage)
            :this(streamPackage, null)
        {
            // Nothing
        }
        #endregion

        #region Methods
        /// <summary>
        /// Performs a dispose of the managed resources.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // Close runs after the base cleanup, so saving happens during Dispose.
            base.DisposeManagedResources();

            Close();
        }

        /// <summary>
        /// Performs a dispose of the unmanaged resources.
        /// </summary>
        protected override void DisposeUnmanagedResources()
        {
            // Nothing
        }

        protected override void LoadPackage(Stream streamPackage, FileMode fileMode, FileAccess fileAccess)
        {
            // An empty stream counts as modified, so a brand-new package gets written on Close.
            WasModified = (streamPackage.Length == 0);
            
            // An empty stream opened in Open mode (for example an existing zero-length file) has
            // nothing to read, so it gets no version and is rejected below.
            if (WasModified && (fileMode == FileMode.Open))
            {
                PackageVersion = null;
            }
            else
            {
                try
                {
                    // Example: a new file is empty and in Create mode, so GetVersion returns the
                    // default V1Convergence version and a writer is created.
                    PackageVersion = GetVersion(streamPackage);
                }
                catch (FileSetException)
                {
                    // A stream that is not a readable file set is treated like one without a
                    // version.
                    PackageVersion = null;
                }
            }

            // Without a version the package is unusable: the stream is disposed and neither writer
            // nor reader is set, so Close later does nothing for it.
            if (PackageVersion != null)
            {
                if ((fileMode == FileMode.Create) || (fileMode == FileMode.CreateNew))
                {
                    _fileSetWrite = FileSetHelper.CreateFileSetWriter(streamPackage, FileSetCompressionLevel.Fastest, 0);
                }
                else
                {
                    _fileSetReader = FileSetHelper.CreateFileSetReader(streamPackage);
                }

                _containerStream = streamPackage;
            }
            else
            {
                streamPackage.Dispose();
            }
        }

        /// <summary>
        /// Gets the version of the package given.
        /// </summary>
        /// <param name="streamPackage">The flow containing the package.</param>
        /// <returns>The version has encoded.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.StartsWith(System.String,System.StringComparison)")]
        protected override Version GetVersion(Stream streamPackage)
        {
            Version version = null;

            // An empty or null stream is a new package and gets the default version without
            // reading anything.
            if (streamPackage == null || (streamPackage.Length == 0))
            {
                version = new Version(ContainerRootHelper.V1Convergence);
            }
            else
            {
                if (!streamPackage.CanRead)
                {
                    throw new ArgumentException("The data 'Version' can be readed from a flow could be read.", "streamPackage");
                }

                // The reader must start at the beginning, since the stream may have been read or
                // moved before.
                streamPackage.Seek(0, SeekOrigin.Begin);
                using (IFileSetReader reader = FileSetHelper.CreateFileSetReader(streamPackage))
                {
                    // An archive without a comment returns null; only a comment with no
                    // well-formed version line throws.
                    if (reader.Comment != null)
                    {
                        foreach (string lineComment in reader.Comment.Split(FileSetHelper.SeparatorDataOnComment))
                        {
                            // The key match ignores case; if several lines match, the last
                            // well-formed one wins.
                            if (lineComment.StartsWith(NameEntryVersion, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Example: "Version=1.2" splits on '=' and '.' into "Version",
                                // "1", "2", and the version is rebuilt from the second and third
                                // parts as "1.2".
                                string[] nameValue = lineComment.Split('.', '=');
                                if (nameValue.Length >= 3)
                                {
                                    version = new Version(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", nameValue[1], nameValue[2]));
                                }
                            }
                        }

                        if (version == null) 
                        {
                            throw new PackageException("The data 'Version' is not properly formatted.");
                        }
                    }
                }
            }

            return version;
        }

        /// <summary>
        /// Saves the version in the given stream.
        /// </summary>
        /// <param name="version">The version to save.</param>
        /// <param name="streamPackage">The stream containing the package.</param>
        protected override void SaveVersion(Version version, Stream streamPackage)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version", "Version can not be serialized if it is null.");
            }

            // The version lives in the writer's archive comment, so it can only be saved for a
            // package opened with a writer.
            if (_fileSetWrite == null)
            {
                throw new PackageException("Version can not be saved if the writer is null.");
            }

            // ToString(2) keeps only major and minor, matching what GetVersion can read back; for
            // example 1.2 becomes "Version=1.2;".
            string[] versionInDecimals = version.ToString(2).Split('.');
            if (versionInDecimals.Length >= 2)
            {
                _fileSetWrite.Comment = string.Format(CultureInfo.InvariantCulture, "{0}={1}.{2};", NameEntryVersion, versionInDecimals[0], versionInDecimals[1]);
            }
            else
            {
                throw new PackageException("The data 'Version' could not be properly formatted.");
            }
        }

        internal override void LoadDataElement(Element element, Stream data)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element", "The element's data can not be given if element is null.");
            }

            // The data is looked up by IdData, so an element that was never saved cannot be
            // loaded.
            if (element.ElementDescription == null || string.IsNullOrEmpty(element.ElementDescription.IdData))
            {
                throw new PackageException("The element's data can not be given if the identity of data-flow is void.");
            }

            if(data == null || (_fileSetWrite == null && _fileSetReader == null))
            {
                throw new ArgumentNullException("data", "The element's data can not be given if stream (or the reader) is null.");
            }

            // Retreives data.
            if(_fileSetWrite != null)
            {
                _fileSetWrite.GetFileStream(element.ElementDescription.IdData, data);
            }
            else 
            if (_fileSetReader != null)
            {
                _fileSetReader.GetFileStream(element.ElementDescription.IdData, data);
            }

            // An empty result counts as a missing entry; otherwise the target is rewound so the
            // caller can read it at once.
            if (data.Length > 0)
            {
                data.Seek(0, SeekOrigin.Begin);
            }
            else
            {
                throw new PackageException(string.Format(CultureInfo.InvariantCulture, "The element {0} of package could not be obtained.", element.ElementDescription.IdData));
            }
        }

        internal override void SaveDataElement(Element element, Stream data)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element", "The element's data can not be saved if element is null.");
            }

            if(data == null || _fileSetWrite == null)
            {
                throw new ArgumentNullException("data", "The element's data can not be saved if stream (or the writer) is null.");
            }

            // A description that already has an IdData keeps its name, and its old entry is
            // deleted first so the add replaces it rather than duplicating it.
            string idData = string.Empty;
            if (element.ElementDescription != null && !string.IsNullOrEmpty(element.ElementDescription.IdData))
            {
                idData = element.ElementDescription.IdData;
                if (_fileSetWrite.ContainsFile(idData))
                {
                    _fileSetWrite.DeleteFile(idData);
                }
            }
            else
            {
                // Example: with three files already in the writer, the new entry is named
                // "DataElement_4".
                idData = string.Format(CultureInfo.InvariantCulture, FormatIdElement, _fileSetWrite.Files.Count + 1);
            }

            // Before the data-flow return to the first position for serialization.
            try
            {
                // The whole stream is stored from its start, whatever its current position.
                data.Seek(0, SeekOrigin.Begin);

                // Serialization of the data-flow of the element.
                try
                {
                    if (element.ElementDescription != null && element.ElementDescription.UsedCompression)
                    {
                        _fileSetWrite.CompressionLevel = element.ElementDescription.CompressionLevel;
                    }
                    else
                    {
                        // Without compression the entry is stored as a plain copy.
                        _fileSetWrite.CompressionLevel = FileSetCompressionLevel.Copy;
                    }

                    _fileSetWrite.AddFileStream(idData, data);
                }
                finally
                {
                    // The level is always put back to Fastest, the writer's level from
                    // LoadPackage, so one element's setting never carries over to later entries.
                    _fileSetWrite.CompressionLevel = FileSetCompressionLevel.Fastest;
                }

                if (element.ElementDescription != null)
                {
                    // The entry name and the uncompressed length are written back through the
                    // internal setters, so Element.SetData can then check that an IdData was set.
                    element.ElementDescription.IdData = idData;
                    element.ElementDescription.UncompressSize = data.Length;
                }
            }
            finally
            {
                // Marked as modified even when writing failed part way, so Close still tries to
                // save.
                WasModified = true;
            }
        }

        /// <summary>
        /// Closes the serializer cleanly.
        /// </summary>
        protected override void Close()
        {
            try
            {
                // Without a root (its provider refused it), nothing is written and the refusal is kept.
                if (WasModified && ContainerRoot != null)
                {
                    // Saving needs both the writer and the stream; a package opened for reading
                    // only cannot be saved once changed.
                    if (_fileSetWrite == null || _containerStream == null)
                    {
                        throw new PackageException("The stream or the storer was not instantiated.");
                    }

                    if (PackageVersion == null)
                    {
                        throw new PackageException("The version of the package isn't known.");
                    }

                    // Before close the container, security for respect the file signature by element.
                    long uncompressSize = 0;
                    // Checks that each element's entry exists and totals their uncompressed sizes
                    // before anything is added.
                    ControlElements(ContainerRoot.Content, ref uncompressSize);

                    // Complete the description by the informations of serializer.
                    ContainerRootDescription description = ContainerRoot.ContainerDescription as ContainerRootDescription;
                    try
                    {
                        // The root description is unfrozen only to record the sizes and is frozen
                        // again even if this fails.
                        description.IsFrozen = false;
                        description.UncompressSize = uncompressSize;
                        // The file is serialized without compression by elements.
                        description.CompressSize = uncompressSize;
                    }
                    finally
                    {
                        description.IsFrozen = true;
                    }

                    //Saving of the particulates business's informations.

                    #region CA2000 La valeur créée n'est pas affectée à la variable d'instance : IDispoable pour créer une allocation d'objet
                    MemoryStream streambusinesinfo = null;
                    #endregion
                    try
                    {
                        // The SL entry holds one "Label=Value" line per business info marked
                        // IsSLInfo, written as UTF-8 with the installed UI culture.
                        streambusinesinfo = new MemoryStream();
                        if (streambusinesinfo != null)
                        {
                            using (StreamWriter slFileWriter = new StreamWriter(streambusinesinfo, Encoding.UTF8))
                            {
                                #region CA2000 La valeur créée n'est pas affectée à la variable d'instance : MemoryStream pour y mettre le contenu du fichier businessInfo.SL
                                // The StreamWriter now owns the memory stream and disposes it at
                                // the end of the using block, so the variable is cleared to keep
                                // the finally block from disposing it a second time.
                                streambusinesinfo = null;
                                #endregion
                                //Ecriture du fichiers des SL.
                                foreach (BusinessInfo businessInfo in description.BusinessInfos)
                                {
                                    if (businessInfo.IsSLInfo)
                                    {
                                        string businessToWrite = string.Format(CultureInfo.InstalledUICulture, "{0}={1}", businessInfo.Label, businessInfo.Value);
                                        slFileWriter.WriteLine(businessToWrite);
                                        slFileWriter.Flush();
                                    }
                                }

                                slFileWriter.Flush();
                                // The buffer is rewound after the flush so the whole SL text is
                                // added as the entry.
                                slFileWriter.BaseStream.Seek(0, SeekOrigin.Begin);

                                _fileSetWrite.AddFileStream(ContainerRootHelper.SlFileId, slFileWriter.BaseStream);
                            }
                        }
                        else
                        {
                            throw new PackageException("SL's file of the package could not be serialized.");
                        }
                    }
                    finally
                    {
                        #region CA2000 Un objet est créé, mais jamais libéré
                        if (streambusinesinfo != null)
                        {
                            streambusinesinfo.Dispose();
                        }
                        #endregion
                    }

                    // Serialization of the informations of package.
                    using (MemoryStream streamInformations = new MemoryStream())
                    {
                        // Any description entry from an earlier save is deleted first, so exactly
                        // one copy is stored.
                        ContainerRootDescriptionHelper.SerializeDescription(description, PackageVersion, streamInformations);
                        if (streamInformations != null)
                        {
                            if (_fileSetWrite.Files.IndexOf(ContainerRootHelper.DescriptionId) >= 0)
                            {
                                _fileSetWrite.DeleteFile(ContainerRootHelper.DescriptionId);
                            }

                            streamInformations.Seek(0, SeekOrigin.Begin);
                            _fileSetWrite.AddFileStream(ContainerRootHelper.DescriptionId, streamInformations);
                        }
                        else
                        {
                            throw new PackageException("Description of the package could not be serialized.");
                        }
                    }

                    // Serialization of the version.
                    SaveVersion(PackageVersion, _containerStream);

                    // Written complete file from memory to the sensor.
                    if (string.IsNullOrEmpty(_execStub))
                    {
                        // Only this point writes the package to the stream; everything before only
                        // fills the writer.
                        _fileSetWrite.Save();
                    }
                    else
                    {
                        _fileSetWrite.SaveSfx(_execStub);
                    }

                    _fileSetWrite.Dispose();
                }
                else
                {
                    // An unchanged package, or one with no root, is released without saving.
                    if (_fileSetWrite != null)
                    {
                        _fileSetWrite.Dispose();
                    }

                    if (_fileSetReader != null)
                    {
                        _fileSetReader.Dispose();
                    }
                }
            }
            finally
            {
                // Formatting the informations containes.
                ContainerRoot = null;

                _fileSetWrite = null;
                _fileSetReader = null;

                if (_containerStream != null)
                {
                    // A caller's stream is only detached, never disposed.
                    if (_isOwnedStreamPackage)
                    {
                        _containerStream.Dispose();
                    }

                    _containerStream = null;
                }
            }
        }

        /// <summary>
        /// Walks the content depth first, checks this level's elements before descending into
        /// sub-containers, and adds each element's UncompressSize to the running total.
        /// </summary>
        private void ControlElements(System.Collections.Generic.IEnumerable<ElementBase> content, ref long uncompressSize)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content", "Business data can not be serialized if the content is blank or null.");
            }

            // Contrôle des descriptions présentes.
            foreach (ElementBase element in content)
            {
                Element dataObject = element as Element;
                if (dataObject != null && dataObject.ElementDescription != null)
                {
                    // An element with a description but no IdData was never saved, so closing is
                    // refused.
                    if(!string.IsNullOrEmpty(dataObject.ElementDescription.IdData))
                    {
                        uncompressSize += dataObject.ElementDescription.UncompressSize;

                        // The entry must exist in whichever of the writer or reader is open.
                        if((_fileSetWrite != null && !_fileSetWrite.ContainsFile(dataObject.ElementDescription.IdData)) || 
                           (_fileSetReader != null && !_fileSetReader.ContainsFile(dataObject.ElementDescription.IdData)))
                        {
                            throw new PackageException(string.Format(CultureInfo.InvariantCulture, "An element with an ID = {0} wasn't fund in the package.", dataObject.ElementDescription.IdData));
                        }
                    }
                    else
                    {
                        throw new PackageException("An element don't have an ID.");
                    }
                }
            }

            // Contrôle des containers présents.
            foreach (ElementBase element in content)
            {
                // Containers are handled in a second pass, after all elements of this level have
                // been checked.
                Container container = element as Container;
                if (container != null)
                {
                    ControlElements(container.Content, ref uncompressSize);
                }
            }
        }
        #endregion
    }
}
