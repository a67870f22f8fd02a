/*
 * Reads layer manifests (XML files named LayerDescription.xml) into LayerDescription objects that
 * hold a layer's identity, revision numbers and ordered patches with their targeted files. A
 * manifest can come from a file, from any stream, or from nested zip archives inside a patch
 * package, where the Client and Services layers are picked out. All these paths go through
 * GetLayerDescriptionFromStream. Static members read single root attributes from the manifest
 * found at the current assembly path, through LayerDescriptionHelper.
 * SerializeHelper.GetAttributeValue does every attribute lookup and typed parse, and turns
 * missing, blank or malformed values into defaults or XmlException according to an
 * AttributeRequirement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Collections.ObjectModel;
using System.IO.Compression;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Mutable description of one layer: root attributes plus Patches in document order. Equals
    /// compares content, including patches and files position by position.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals")]
    public sealed class LayerDescription
    {
        /// <summary>
        /// File name of the manifest. It is used both at the current assembly path and at the root
        /// of each nested archive in a package.
        /// </summary>
        public static readonly String PatchManifestName = "LayerDescription.xml";
        /// <summary>
        /// Attribute name read from the root element and from each patch element alike.
        /// </summary>
        public static readonly string RevisionAttribute = "Revision";
        public static readonly string LastCompatibilityBreakingServicesRevisionAttribute = "LastCompatibilityBreakingServicesRevision";
        public static readonly String LayerDescriptionNode = "LayerDescription";

        private const string ModeleIdAttribute = "ModeleId";
        private const string LayerAttribute = "Layer";
        private const string VersionAttribute = "Version";
        private const string ApplicationAttribute = "Application";
        private const string PatchesNode = "Patches";
        private const string PatchNode = "Patch";
        private const string ApplicationDateAttribute = "ApplicationDate";
        private const string RequiredModeleIdAttribute = "RequiredModeleId";
        private const string MinimumRevisionAttribute = "MinRevision";
        private const string PatchDescriptionNode = "Description";
        private const string TargetedFilesNode = "TargetedFiles";
        private const string FileNode = "File";
        private const string TargetPathAttribute = "TargetPath";
        private const string SourcePathAttribute = "SourcePath";
        private const string NameAttribute = "Name";
        private const string ErrorReadingManifest = "An error occurred while reading the LayerManifest : {0}";
        /// <summary>
        /// Matched as a plain, case-insensitive suffix of the entry's full name, without a dot, so
        /// any entry whose name ends in these letters is opened as a nested archive.
        /// </summary>
        private const string ArchiveZipExtension = "zip";
        private const string ClientLayer = "Client";
        private const string ServicesLayer = "Services";
        private const string DuplicateClientError = "There is more than one Client package in patch : {0}.";
        private const string DuplicateServicesError = "There is more than one Services package in patch : {0}.";

        private string _layer;
        private int _lastCompatibilityBreakingServicesRevision;
        private int _revision;
        private Guid _modeleID;
        private Version _version;
        /// <summary>
        /// Process-wide cache for RevisionNumberForCurrentLayer. It stays null, and the manifest is
        /// read again on the next access, while the manifest or its Revision attribute is absent or
        /// unreadable.
        /// </summary>
        private static Int32? _revisionNumberForCurrentLayer = null;
        /// <summary>
        /// Created once and exposed without a setter, so callers fill it in place; the parser
        /// appends patches in document order.
        /// </summary>
        private readonly Collection<LayerPatchDescription> _patches = new Collection<LayerPatchDescription>();

        public LayerDescription() { }

        public string Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public int LastCompatibilityBreakingServicesRevision
        {
            get { return _lastCompatibilityBreakingServicesRevision; }
            set { _lastCompatibilityBreakingServicesRevision = value; }
        }

        public int Revision
        {
            get { return _revision; }
            set { _revision = value; }
        }

        public Guid ModeleId
        {
            get { return _modeleID; }
            set { _modeleID = value; }
        }

        public Version Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public Collection<LayerPatchDescription> Patches
        {
            get { return _patches; }
        }

        /// <summary>
        /// Reads the Revision attribute of the manifest at the current assembly path once and
        /// caches it. Returns 0 while no value could be read.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static int RevisionNumberForCurrentLayer
        {
            get
            {
                // Reading as int? lets a missing attribute come back as null rather than 0, so an
                // absent value is never cached and is retried next time.
                if (!_revisionNumberForCurrentLayer.HasValue)
                {
                    TryGetAttributeValueForCurrentLayer(RevisionAttribute, ref _revisionNumberForCurrentLayer, AttributeRequirement.AttributeCanBeIgnored);
                }
                return _revisionNumberForCurrentLayer.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Reads the manifest on every call, unlike RevisionNumberForCurrentLayer. Returns 0 when
        /// the file or attribute is missing, when the value is blank, or when the value does not
        /// parse, because a failed read leaves the local at 0.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static int GetLastCompatibilityBreakingServicesRevisionForCurrentLayer()
        {
            var value = 0;
            TryGetAttributeValueForCurrentLayer(LastCompatibilityBreakingServicesRevisionAttribute, ref value, AttributeRequirement.AttributeCanBeIgnored);
            return value;
        }

        /// <summary>
        /// Returns Guid.Empty when the manifest or attribute is missing, when the value is blank,
        /// or when it is not a Guid.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static Guid GetModeleIdForCurrentLayer()
        {
            var value = Guid.Empty;
            TryGetAttributeValueForCurrentLayer(ModeleIdAttribute, ref value, AttributeRequirement.AttributeCanBeIgnored);
            
            return value;
        }

        /// <summary>
        /// ValueRequired makes a missing or blank attribute throw inside the helper, where the
        /// exception is caught. Every failure therefore returns null rather than raising.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static Version GetVersionForCurrentLayer()
        {
            Version value = null;
            TryGetAttributeValueForCurrentLayer(VersionAttribute, ref value, AttributeRequirement.ValueRequired);
            return value;
        }

        /// <summary>
        /// Joins the path returned by PathUtils.GetCurrentAssemblyPath with PatchManifestName.
        /// value is left untouched when this returns false.
        /// </summary>
        private static bool TryGetAttributeValueForCurrentLayer<TType>(string attributeName, ref TType value, AttributeRequirement attributeRequirement)
        {
            return LayerDescriptionHelper.TryGetValueInManisfest(
                Path.Combine(Lanlavik.IO.PathUtils.GetCurrentAssemblyPath(), PatchManifestName),
                attributeName, ref value, attributeRequirement);
        }

        /// <summary>
        /// Finds the single non-empty RequiredModeleId that the patches of both layers agree on.
        /// The patches of each layer may name at most one distinct non-empty Guid; more than that
        /// returns false with Guid.Empty. With no descriptions, or only empty ids, the method
        /// returns true and Guid.Empty.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static bool TryGetRequiredModeleId(LayerDescription clientDescription, LayerDescription serviceDescription, out Guid result)
        {
            var otherLayerDescriptionProvided = serviceDescription != null;
            var clientLayerDescriptionProvided = clientDescription != null;
            // Set before any early return, so the per-layer false paths always leave Guid.Empty.
            result = Guid.Empty;

            var modeleIds = new List<Guid>();

            IEnumerable<Guid> modeleIdDifferentOfEmpty;

            // Services ids are added before client ids, which decides which value result takes
            // when the two layers disagree.
            if (otherLayerDescriptionProvided)
            {
                var distinctModeleIDs = serviceDescription.Patches.Select(patch => patch.RequiredModeleId).Where(modeleID => !GuidHelper.IsEqual(modeleID, Guid.Empty)).Distinct();
                if (distinctModeleIDs.Any())
                {
                    if (distinctModeleIDs.Count() == 1)
                    {
                        modeleIds.Add(distinctModeleIDs.First());
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            if (clientLayerDescriptionProvided)
            {
                var distinctModeleIDs = clientDescription.Patches.Select(patch => patch.RequiredModeleId).Where(modeleID => !GuidHelper.IsEqual(modeleID, Guid.Empty)).Distinct();
                if (distinctModeleIDs.Any())
                {
                    if (distinctModeleIDs.Count() == 1)
                    {
                        modeleIds.Add(distinctModeleIDs.First());
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // Merges the per-layer values. Example: services patches {A, empty, A} and client
            // patches {A} give the single value A.
            modeleIdDifferentOfEmpty = modeleIds.Where(modeleID => !GuidHelper.IsEqual(modeleID, Guid.Empty)).Distinct();

            // Assigned before the count check, so a disagreement still reports a value: services
            // {A} and client {B} return false with result A.
            result = modeleIdDifferentOfEmpty.FirstOrDefault();

            if (modeleIdDifferentOfEmpty.Count() > 1)
            {
                return false;
            }

            return true;
        }

        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }

        private string _application;

        /// <summary>
        /// Used by Equals, so descriptions whose Application differs only by the markers
        /// GetRadicalApp strips compare equal.
        /// </summary>
        public string RadicalApplication
        {
            get { return GetRadicalApp(_application); }
        }

        /// <summary>
        /// Strips one marker from an application name, case-insensitively: a trailing W is checked
        /// first, otherwise a leading IS- prefix. For example, ABCW gives ABC, IS-ABC gives ABC,
        /// and IS-ABCW gives IS-ABC, since only one rule applies. Null or empty input gives null.
        /// </summary>
        public static string GetRadicalApp(string app)
        {
            if (String.IsNullOrEmpty(app)) return null;
            if (app.EndsWith("W", StringComparison.OrdinalIgnoreCase))
                return app.Remove(app.Length - 1);
            else if (app.StartsWith("IS-", StringComparison.OrdinalIgnoreCase))
                return app.Remove(0, 3);
            else
                return app;
        }

        /// <summary>
        /// Returns null when the argument is null or the file does not exist. A read or parse
        /// failure is raised again as an XmlException that wraps the original exception.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Lanlavik.Data.Deployment.LayerDescription.ThrowXmlError(System.String,System.Exception)")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static LayerDescription GetLayerDescriptionFromManifest(FileSystemInfo layerDescriptionFile)
        {
            if (layerDescriptionFile != null)
            {
                // Refresh updates the cached Exists flag, which a FileSystemInfo otherwise keeps
                // from its first read.
                layerDescriptionFile.Refresh();
                if (layerDescriptionFile.Exists)
                {
                    // FileShare.ReadWrite lets the manifest be opened while another handle has it
                    // open for writing.
                    using (var reader = new FileStream(layerDescriptionFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        try
                        {
                            return GetLayerDescriptionFromStream(reader); ;
                        }
                        catch (Exception e)
                        {
                            // ThrowXmlError always throws, so the return below is reached only for
                            // a null or missing file.
                            ThrowXmlError(ErrorReadingManifest, e);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans a patch package, which is itself a zip, for inner zip entries and reads the
        /// manifest at the root of each inner archive. A description whose Layer is Client or
        /// Services, case-insensitively, fills the matching out parameter. Other layers, and inner
        /// archives without a manifest, are ignored. A second Client or Services manifest raises
        /// NotSupportedException naming the package file; both outputs stay null when nothing
        /// matches.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static void GetLayerDescriptionsFromPackage(string patchPackageFileName, out LayerDescription clientDescription, out LayerDescription serviceDescription)
        {
            clientDescription = null;
            serviceDescription = null;

            // Used only for its Name in error messages.
            var packageFilename = new FileInfo(patchPackageFileName);

            using (var zipFile = ZipFile.OpenRead(patchPackageFileName))
            {
                var entries = from entry in zipFile.Entries
                              where entry.FullName.EndsWith(ArchiveZipExtension, StringComparison.OrdinalIgnoreCase)
                              select entry;
                foreach (var entry in entries)
                {
                    using (var zipEntry = entry.Open())
                    using (var archiveFile = new System.IO.Compression.ZipArchive(zipEntry))
                    {
                        // GetEntry matches the exact entry name, so a manifest inside a subfolder
                        // of the inner archive is not found.
                        var layerEntry = archiveFile.GetEntry(PatchManifestName);
                        if (layerEntry != null)
                        {
                            using (var layerManifestStream = layerEntry.Open())
                            {
                                var readDescription = GetLayerDescriptionFromStream(layerManifestStream);
                                // Layer is read as a required attribute, so it is not null here; a
                                // missing or blank Layer has already thrown in the parser.
                                if (readDescription.Layer.Equals(ClientLayer, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (clientDescription != null)
                                    {
                                        throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, DuplicateClientError, packageFilename.Name));
                                    }
                                    clientDescription = readDescription;
                                }
                                else if (readDescription.Layer.Equals(ServicesLayer, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (serviceDescription != null)
                                    {
                                        throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, DuplicateServicesError, packageFilename.Name));
                                    }
                                    serviceDescription = readDescription;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps GetLayerDescriptionsFromPackage and turns any exception into false, such as a
        /// missing file, an unreadable archive, a malformed manifest or a duplicate layer.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool TryGetLayerDescriptionsFromPackage(string packageFileName, out LayerDescription clientDescription, out LayerDescription serviceDescription)
        {
            clientDescription = null;
            serviceDescription = null;
            try
            {
                GetLayerDescriptionsFromPackage(packageFileName, out clientDescription, out serviceDescription);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses one manifest from the stream. The caller keeps ownership of the stream: each
        /// caller here disposes it in its own using block.
        /// </summary>
        public static LayerDescription GetLayerDescriptionFromStream(Stream reader)
        {
            var result = new LayerDescription();

            var xmlDoc = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities while
            // loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(reader);

            // GetElementsByTagName searches the whole tree, so the first LayerDescription element
            // is used wherever it sits. If there is none, documentNode is null and the first
            // attribute read throws ArgumentNullException.
            var xmlElements = xmlDoc.GetElementsByTagName(LayerDescriptionNode);

            var documentNode = xmlElements[0] as XmlElement;

            // ModeleId, Revision and LastCompatibilityBreakingServicesRevision are optional and
            // default to Guid.Empty or 0. Layer, Version and Application below use ValueRequired,
            // so they throw XmlException when missing or blank, and Version also throws when it
            // does not parse.
            result.ModeleId = documentNode.GetAttributeValue<Guid>(ModeleIdAttribute, AttributeRequirement.AttributeCanBeIgnored);
            result.Revision = documentNode.GetAttributeValue<int>(RevisionAttribute, AttributeRequirement.AttributeCanBeIgnored);
            result.LastCompatibilityBreakingServicesRevision = documentNode.GetAttributeValue<int>(LastCompatibilityBreakingServicesRevisionAttribute, AttributeRequirement.AttributeCanBeIgnored);
            result.Layer = documentNode.GetAttributeValue<string>(LayerAttribute);
            result.Version = documentNode.GetAttributeValue<Version>(VersionAttribute);
            result.Application = documentNode.GetAttributeValue<string>(ApplicationAttribute);

            // The first child element of the root is taken as the patch list, whatever its name,
            // and each of its child elements is read as one patch.
            var patchesNode = documentNode.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (patchesNode != null)
            {
                foreach (var patch in patchesNode.ChildNodes.OfType<XmlElement>())
                {
                    var p = new LayerPatchDescription();
                    // ApplicationDate, RequiredModeleId and the compatibility revision are
                    // optional; MinRevision and Revision are required.
                    p.ApplicationDate = patch.GetAttributeValue<string>(ApplicationDateAttribute, AttributeRequirement.AttributeCanBeIgnored);
                    p.RequiredModeleId = patch.GetAttributeValue<Guid>(RequiredModeleIdAttribute, AttributeRequirement.AttributeCanBeIgnored);
                    p.LastCompatibilityBreakingServicesRevision = patch.GetAttributeValue<int>(LastCompatibilityBreakingServicesRevisionAttribute, AttributeRequirement.AttributeCanBeIgnored);
                    p.MinRevision = patch.GetAttributeValue<int>(MinimumRevisionAttribute);
                    p.Revision = patch.GetAttributeValue<int>(RevisionAttribute);

                    // Description and TargetedFiles are found by exact, case-sensitive element
                    // name. InnerText joins all the text beneath the Description element.
                    var patchDescription = patch.ChildNodes.OfType<XmlElement>().FirstOrDefault(N => string.Equals(N.Name, PatchDescriptionNode, StringComparison.Ordinal));
                    p.Description = patchDescription.InnerText;
                    var targetedFilesParent = patch.ChildNodes.OfType<XmlElement>().FirstOrDefault(N => string.Equals(N.Name, TargetedFilesNode, StringComparison.Ordinal));
                    // A patch without a TargetedFiles element keeps an empty file list.
                    if (targetedFilesParent != null)
                    {
                        foreach (var targetedFile in targetedFilesParent.ChildNodes.OfType<XmlElement>())
                        {
                            // TargetPath and SourcePath are trimmed and then stripped of leading
                            // slashes and backslashes, so " /bin/a.dll " becomes "bin/a.dll". Name
                            // is kept as written.
                            var file = new TargetedFileDescription
                            {
                                TargetPath = targetedFile.GetAttributeValue<string>(TargetPathAttribute).Trim().TrimStart('\\', '/'),
                                SourcePath = targetedFile.GetAttributeValue<string>(SourcePathAttribute).Trim().TrimStart('\\', '/'),
                                Name = targetedFile.GetAttributeValue<string>(NameAttribute)
                            };
                            p.TargetedFiles.Add(file);
                        }
                    }
                    result.Patches.Add(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Always throws an XmlException that carries errorMessage and, when given, e as the inner
        /// exception. Code after a call to it is never reached.
        /// </summary>
        public static void ThrowXmlError(string errorMessage, Exception e = null)
        {
            throw new XmlException(errorMessage, e);
        }

        /// <summary>
        /// Compares content field by field: Layer ordinally, applications after GetRadicalApp,
        /// ModeleId through GuidHelper, Version by value with two nulls equal, Revision, and patch
        /// count. The description's own LastCompatibilityBreakingServicesRevision is not compared.
        /// Patches and their files are compared pairwise by position, so the same items in another
        /// order are unequal, and null strings count as empty. A null or non-LayerDescription
        /// argument gives false.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool Equals(object obj)
        {
            var thisDescription = this as LayerDescription;
            var objDescription = obj as LayerDescription;

            if (thisDescription == null && objDescription == null)
                return true;
            if (thisDescription == null || objDescription == null)
                return false;

            var result = String.Equals(thisDescription.Layer, objDescription.Layer, StringComparison.Ordinal)
                && String.Equals(thisDescription.RadicalApplication, objDescription.RadicalApplication, StringComparison.Ordinal)
                && GuidHelper.IsEqual(thisDescription.ModeleId, objDescription.ModeleId)
                && thisDescription.Version == objDescription.Version
                && thisDescription.Revision == objDescription.Revision
                && thisDescription.Patches.Count == objDescription.Patches.Count;

            if (!result)
                return false;

            // The counts already match, so indexing objDescription.Patches with i stays in range;
            // the same holds for the file loop below.
            for (var i = 0; i < thisDescription.Patches.Count; i++)
            {
                var p1 = thisDescription.Patches[i];
                var p2 = objDescription.Patches[i];

                result = result
                    && (p1.ApplicationDate ?? string.Empty) == (p2.ApplicationDate ?? string.Empty)
                    && (p1.Description ?? string.Empty) == (p2.Description ?? string.Empty)
                    && p1.LastCompatibilityBreakingServicesRevision == p2.LastCompatibilityBreakingServicesRevision
                    && p1.MinRevision == p2.MinRevision
                    && GuidHelper.IsEqual(p1.RequiredModeleId, p2.RequiredModeleId)
                    && p1.Revision == p2.Revision
                    && p1.TargetedFiles.Count == p2.TargetedFiles.Count;

                if (!result)
                    return false;

                for (var j = 0; j < p1.TargetedFiles.Count; j++)
                {
                    var f1 = p1.TargetedFiles[j];
                    var f2 = p2.TargetedFiles[j];

                    result = result
                        && (f1.Name ?? string.Empty) == (f2.Name ?? string.Empty)
                        && (f1.SourcePath ?? string.Empty) == (f2.SourcePath ?? string.Empty)
                        && (f1.TargetPath ?? string.Empty) == (f2.TargetPath ?? string.Empty);

                    if (!result)
                        return false;
                }
            }
            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal static class LayerDescriptionHelper
    {
        /// <summary>
        /// Opens the manifest file, reads one attribute of its first LayerDescription element and
        /// stores it in value. Any exception from opening, parsing or GetAttributeValue is
        /// swallowed and returns false, leaving value unchanged because it is assigned only after a
        /// successful read. A missing attribute that attributeRequirement allows still returns true
        /// with the type's default.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static bool TryGetValueInManisfest<TType>(string manifestFileLocation, string attributeName, ref TType value, AttributeRequirement attributeRequirement)
        {
            var manifestFileInfo = new FileInfo(manifestFileLocation);

            if (manifestFileInfo.Exists)
            {
                try
                {
                    using (var reader = manifestFileInfo.OpenRead())
                    {
                        var xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(reader);
                        value = ((XmlElement)xmlDoc.GetElementsByTagName(LayerDescription.LayerDescriptionNode)[0])
                            .GetAttributeValue<TType>(attributeName, attributeRequirement);
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }
    }

    public static class SerializeHelper
    {
        private const string ErrorAttributeMissing = "The attribute {0} is missing.";
        private const string ErrorMissingValue = "The value {0} is missing.";
        private const string ErrorValueFormat = "The value of {0} is in incorrect format.";

        /// <summary>
        /// Reads attributeName from element, matched by exact, case-sensitive name, and converts it
        /// to TType, which may be Guid, int, int?, Version or string. A missing attribute returns
        /// the default only for AttributeCanBeIgnored and throws XmlException otherwise, even for
        /// ValueCanBeEmpty. A whitespace-only value throws only for ValueRequired. Any other TType
        /// throws NotImplementedException.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
        public static TType GetAttributeValue<TType>(this XmlElement element, string attributeName, AttributeRequirement requirements = AttributeRequirement.ValueRequired)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            var attributeDescription = element.Attributes.OfType<XmlAttribute>().FirstOrDefault(A => string.Equals(A.Name, attributeName, StringComparison.Ordinal));

            if (attributeDescription == null)
            {
                if (requirements == AttributeRequirement.AttributeCanBeIgnored)
                {
                    return default(TType);
                }
                // ThrowXmlError always throws, so attributeDescription is never null past this
                // block.
                LayerDescription.ThrowXmlError(string.Format(CultureInfo.InvariantCulture, ErrorAttributeMissing, attributeName));
            }

            var stringValue = attributeDescription.Value;

            // Blankness is judged after trimming, but non-blank values are parsed and returned
            // untrimmed, so a string attribute keeps any surrounding spaces.
            if (string.IsNullOrEmpty(stringValue.Trim()))
            {
                switch (requirements)
                {
                    case AttributeRequirement.ValueRequired:
                        LayerDescription.ThrowXmlError(string.Format(CultureInfo.InvariantCulture, ErrorMissingValue, attributeName));
                        break;
                    case AttributeRequirement.ValueCanBeEmpty:
                        return default(TType);
                    default:
                        return default(TType);
                }
            }

            if (typeof(TType) == typeof(Guid))
            {
                Guid guidValue;
                if (Guid.TryParse(stringValue, out guidValue))
                {
                    return (TType)(object)guidValue;
                }
                LayerDescription.ThrowXmlError(string.Format(CultureInfo.InvariantCulture, ErrorValueFormat, attributeName));
            }
            else if (typeof(TType) == typeof(int))
            {
                int intValue;
                // int.TryParse uses the current culture here. A value outside the Int32 range,
                // such as 3000000000, fails and throws.
                if (int.TryParse(stringValue, out intValue))
                {
                    return (TType)(object)intValue;
                }
                LayerDescription.ThrowXmlError(string.Format(CultureInfo.InvariantCulture, ErrorValueFormat, attributeName));
            }
            else if (typeof(TType) == typeof(int?))
            {
                // Parsed as int and boxed; the cast unboxes into an int? that has a value, so a
                // parsed int? result is never null.
                int intValue;
                if (int.TryParse(stringValue, out intValue))
                {
                    return (TType)(object)intValue;
                }
                LayerDescription.ThrowXmlError(string.Format(CultureInfo.InvariantCulture, ErrorValueFormat, attributeName));
            }
            else if (typeof(TType) == typeof(Version))
            {
                Version versionValue;
                // Version.TryParse needs two to four numeric parts, so 1.2 parses while 1 fails.
                if (Version.TryParse(stringValue, out versionValue))
                {
                    return (TType)(object)versionValue;
                }
                LayerDescription.ThrowXmlError(string.Format(CultureInfo.InvariantCulture, ErrorValueFormat, attributeName));
            }
            else if (typeof(TType) == typeof(string))
            {
                return (TType)(object)stringValue;
            }
            else
            {
                throw new NotImplementedException("The specified type is not supported.");
            }
            // Reached only after ThrowXmlError, which always throws; this line gives every path a
            // return value.
            return default(TType);
        }
    }

    /// <summary>
    /// One patch of a layer as read from a manifest: its revision and MinRevision, the optional
    /// RequiredModeleId and compatibility revision, the description text and the targeted files.
    /// </summary>
    public sealed class LayerPatchDescription
    {
        private int _revision;
        private string _applicationDate;
        private int _minRevision;
        private string _description;
        private int _lastCompatibilityBreakingServicesRevision;
        /// <summary>
        /// Guid.Empty means no required id; TryGetRequiredModeleId skips empty values.
        /// </summary>
        private Guid _requiredModeleId = Guid.Empty;
        /// <summary>
        /// Exposed without a setter. The parser adds files in document order, and Equals compares
        /// them by position.
        /// </summary>
        private readonly Collection<TargetedFileDescription> _targetedFiles = new Collection<TargetedFileDescription>();

        public LayerPatchDescription() { }

        public int Revision
        {
            get { return _revision; }
            set { _revision = value; }
        }

        public string ApplicationDate
        {
            get { return _applicationDate; }
            set { _applicationDate = value; }
        }

        public int MinRevision
        {
            get { return _minRevision; }
            set { _minRevision = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public Guid RequiredModeleId
        {
            get { return _requiredModeleId; }
            set { _requiredModeleId = value; }
        }

        public int LastCompatibilityBreakingServicesRevision
        {
            get { return _lastCompatibilityBreakingServicesRevision; }
            set { _lastCompatibilityBreakingServicesRevision = value; }
        }

        public Collection<TargetedFileDescription> TargetedFiles
        {
            get { return _targetedFiles; }
        }
    }

    /// <summary>
    /// One file a patch targets. When parsed, the two paths are stored trimmed and without leading
    /// separators.
    /// </summary>
    public sealed class TargetedFileDescription
    {
        private string _name;
        private string _sourcePath;
        private string _targetPath;

        public TargetedFileDescription() { }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string SourcePath
        {
            get { return _sourcePath; }
            set { _sourcePath = value; }
        }

        public string TargetPath
        {
            get { return _targetPath; }
            set { _targetPath = value; }
        }
    }
}
