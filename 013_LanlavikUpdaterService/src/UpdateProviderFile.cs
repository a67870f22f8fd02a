using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.Data.Deployment;
using Lanlavik.IO;
using Lanlavik.UpdaterService.Data;
using Lanlavik.UpdaterService.Helpers;
using Lanlavik.UpdaterService.Packages;


namespace Lanlavik.UpdaterService
{
    /// <summary>
    /// Cette classe gère le fichier index.xml du repository des packages de SETUP
    /// </summary>
    internal class UpdateProviderFile
    {
        /// <summary>
        /// File name of the repository index. It lives directly under RepositoryFolder, next to the
        /// package files named by their package Id.
        /// </summary>
        internal const string INDEX_FILE = "Index.xml";

        private const int MAX_SETUP_COUNT = 4;

        private const string INDEX_VERSION = "1";

        private const string PatchManifestName = @"LayerDescription.xml";

        private const string OSVersions = "OSVersions";

        private const string OSVersion = "OSVersion";

        private const string Patch = "Patch";

        private const string Setup = "Setup";

        private const string ModelIds = "ModelIds";

        private const string ModelId = "ModelId";

        private const string ModelExtension = @"modele";

        private const string ShortParametersFileName = "DeploymentParameters.xml";

        private const string NameAttribute = "Name";

        private const string ApplicationAtt = "Application";

        private const string ClientRevisionAttName = "ClientRevision";

        private const string ClientMinRevisionAttName = "ClientMinRev";

        private const string ClientLastCompatibilityBreakingServicesRevisionAttName = "ClientLastCompatibilityBreakingServicesRevision";

        private const string ServicesRevisionAttName = "ServicesRevision";

        private const string ServicesMinRevisionAttName = "ServiceMinRev";

        private const string ServicesLastCompatibilityBreakingServicesRevisionAttName = "ServicesLastCompatibilityBreakingServicesRevision";

        private const string ModeleIdAttName = "RequiredMID";

        private const string VersionAttName = "Version";

        private const string IdAttName = "Id";

        private const string ParamsNodeName = "Param";

        private const string MinVersionAttName = "MinVersion";

        private const string MaxVersionAttName = "MaxVersion";

        /// <summary>
        /// Single shared instance. The constructor is private, so every caller goes through
        /// Instance and shares one RepositoryFolder and one set of locks.
        /// </summary>
        private static readonly UpdateProviderFile _instance = new UpdateProviderFile();

        /// <summary>
        /// Serialises GetParamsUpdates callers only. The setup and patch queries do not take this
        /// lock.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Serialises the import of downloaded packages in UpdateRepository, so two imports cannot
        /// move the same files or rewrite the index at the same time.
        /// </summary>
        private static readonly object _majRepLock = new object();

        private string _repositoryFolder;

        /// <summary>
        /// Guards only the _repositoryFolder field, not the files inside the folder.
        /// </summary>
        private readonly object _replock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateProviderFile"/> class.
        /// </summary>
        private UpdateProviderFile()
        {
        }

        #region Properties

        /// <summary>
        /// Gets l'instance unique de la classe <see cref="UpdateProviderFile"/> class.
        /// </summary>
        public static UpdateProviderFile Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets the dossier contenant les paquets et le fichier index.
        /// </summary>
        public string RepositoryFolder
        {
            get
            {
                lock (_replock)
                {
                    // Resolved lazily on first read from the service parameters. An internal set
                    // overrides it. Setting it back to null makes the next read resolve the
                    // default path again.
                    if (_repositoryFolder == null)
                    {
                        _repositoryFolder = Path.Combine(SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath(), DeploymentConst.RepositoryFolder);
                    }

                    return _repositoryFolder;
                }
            }

            internal set
            {
                lock (_replock)
                {
                    _repositoryFolder = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Get the setup updates for the specified infosFrom.
        /// </summary>
        /// <param name="infos">The infos.</param>
        /// <returns>
        /// Noeud de l\'application
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
        [SuppressMessage("Microsoft.Usage", "CA2241:Provide correct arguments to formatting methods")]
        public List<InternalPackageUpdateInfos> GetSetupUpdates(DeploymentProviderInfos infos)
        {
            Requires.NotNull(infos, "infos");

            string indexFilePath = Path.Combine(this.RepositoryFolder, INDEX_FILE);
            XmlDocument indexDocument = this.LoadRepositoryIndex(indexFilePath);

            // A dedicated setup application name, when given, takes precedence over the plain
            // application name for the index lookup.
            string applicationName = !string.IsNullOrEmpty(infos.ApplicationInfos.SetupApplicationName)
                                         ? infos.ApplicationInfos.SetupApplicationName
                                         : infos.ApplicationInfos.ApplicationName;
            string version = infos.ApplicationInfos.Version;
            bool isClientOnly = infos.SetupInfos.ClientLayer && !infos.SetupInfos.ServiceLayer
                                && !infos.SetupInfos.DatabaseLayer;
            string clientCurrentVersion = infos.ApplicationInfos.CurrentBaseVersion;

            // Only placeholders {0}, {1} and {4} appear in the query. compareVersion is not a
            // standard XPath function and is resolved through the CustomXSltContext attached
            // below. A Setup with no ModelId child matches every model; otherwise one of its
            // ModelIds must equal the client's model.
            string query =
                "/SetupRepository/Application[@Name = \"{0}\"]/Setups/Setup[compareVersion(string(@Version),\"{1}\") > 0][not(ModelIds/ModelId) or (ModelIds/ModelId = \"{4}\")]";
            string queryString = string.Format(
                CultureInfo.CurrentCulture,
                query,
                applicationName,
                version,
                !isClientOnly,
                clientCurrentVersion,
                infos.SetupInfos.ModeleId.ToString().ToUpperInvariant());

            TraceAggregator.Current.WriteLine("Requête de recherche de setup : " + queryString);
            XPathNavigator navigator = indexDocument.CreateNavigator();
            CustomXSltContext nsmgr = new CustomXSltContext();
            XPathExpression queryExpression = XPathExpression.Compile(queryString);
            // The custom context must be set before Select; without it the compareVersion call in
            // the query cannot be resolved.
            queryExpression.SetContext(nsmgr);
            XPathNodeIterator nodeIterator = navigator.Select(queryExpression);
            TraceAggregator.Current.WriteLine("Noeuds correspondants : " + nodeIterator.Count);

            // Evaluated lazily. The Id attributes are only read when UpdatePackageList
            // materialises the sequence.
            IEnumerable<string> acquiredSetupIdList =
                nodeIterator.OfType<XPathNavigator>().Select(node => ((XmlNode)node.UnderlyingObject).Attributes[IdAttName].Value);

            // Descriptions come from the server, or from the local package when the server marks a
            // package as not on the server. On a connection issue the list is empty, so this
            // method then returns no setup updates.
            List<PackageUpdate> updates = this.UpdatePackageList(acquiredSetupIdList);

            List<InternalPackageUpdateInfos> locatedUpdates = new List<InternalPackageUpdateInfos>();
            foreach (PackageUpdate description in updates)
            {
                UpdateFileLocation fileLocation = new UpdateFileLocation
                {
                    Protocol = FileTransferProtocol.File,
                    Address = this.GetUpdatePath(description.PackageDescription)
                };
                locatedUpdates.Add(new InternalPackageUpdateInfos { FileLocation = fileLocation, PackageUpdateInformations = description });
            }

            return locatedUpdates;
        }

        /// <summary>
        /// Gets  the list of all packages hold by the <see cref="UpdateProviderFile"/> that are setup type packages.
        /// </summary>
        /// <param name="deploymentInfos">The deployment infos.</param>
        /// <returns>
        /// A list of
        ///   <see cref="InternalPatchDescription"/>
        /// that detail the setup packages
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
        internal List<InternalPatchDescription> GetPatchUpdates(DeploymentProviderInfos deploymentInfos)
        {
            Requires.NotNull(deploymentInfos, "deploymentInfos");
            string indexFilePath = Path.Combine(this.RepositoryFolder, INDEX_FILE);
            XmlDocument indexDocument = this.LoadRepositoryIndex(indexFilePath);

            // A dedicated patch application name, when given, takes precedence over the plain
            // application name.
            string applicationName = !string.IsNullOrEmpty(deploymentInfos.ApplicationInfos.PatchApplicationName)
                                         ? deploymentInfos.ApplicationInfos.PatchApplicationName
                                         : deploymentInfos.ApplicationInfos.ApplicationName;

            // The radical form of the application name is tried first, and the full name only if
            // no node matches it. GetCompatibleParamsDescriptions tries the two names in the
            // opposite order.
            XmlElement applicationNode = indexDocument.GetElementsByTagName(ApplicationAtt)
                                                          .OfType<XmlElement>().FirstOrDefault(node =>
                string.Equals(node.GetAttributeValue<string>(NameAttribute, AttributeRequirement.Mandatory), LayerDescription.GetRadicalApp(applicationName), StringComparison.OrdinalIgnoreCase));

            if (applicationNode == null)
            {
                applicationNode = indexDocument.GetElementsByTagName(ApplicationAtt)
                    .OfType<XmlElement>().FirstOrDefault(node =>
                    string.Equals(node.GetAttributeValue<string>(NameAttribute, AttributeRequirement.Mandatory), applicationName, StringComparison.OrdinalIgnoreCase));
            }

            if (applicationNode != null)
            {
                TraceAggregator.Current.WriteLine("Noeud applicatif trouvé.");
                XmlElement patchesNode = applicationNode.ChildNodes.OfType<XmlElement>().FirstOrDefault(node =>
                                                                                                        node.Name.Equals("Patches", StringComparison.Ordinal));
                if (patchesNode != null)
                {
                    int localServiceCurrentRevision = deploymentInfos.SetupInfos.ServiceLayerRevision;
                    int clientCurrentRevision = deploymentInfos.SetupInfos.ClientLayerRevision;
                    bool hasServicesLayer = deploymentInfos.SetupInfos.ServiceLayer;
                    TraceAggregator.Current.WriteLine(hasServicesLayer ? "Le client appellant possède une couche service locale." : "Le client est un client seul.");
                    TraceAggregator.Current.WriteLine(
                        "Révision Service locale : " + localServiceCurrentRevision + " Cliente appelant : " + clientCurrentRevision);

                    IEnumerable<XmlElement> patches = patchesNode.ChildNodes.OfType<XmlElement>().Where(node =>
                                                                                                        node.Name.Equals(Patch, StringComparison.Ordinal));
                    TraceAggregator.Current.WriteLine("Nombre de patch trouvé(s) : " + patches.Count());
                    // Only the Major.Minor.Build of the client version is compared against each
                    // patch. The revision part does not take part in this match.
                    List<InternalPatchDescription> linkedPatchDescriptions = GetAvailablesPatchDescriptionsForVersion(new Version(deploymentInfos.ApplicationInfos.Version), patches);

                    // A patch is kept if it brings a newer client layer. It is also kept if the
                    // caller has a local services layer and the patch brings a newer services
                    // revision. A client-only caller ignores services revisions. Example: client
                    // at 4, services at 7; a patch with client 4 and services 9 is kept only when
                    // ServiceLayer is true.
                    linkedPatchDescriptions = linkedPatchDescriptions.Where(
                        patch => patch.ClientDescription.Revision > clientCurrentRevision || (hasServicesLayer && patch.ServiceDescription.Revision > localServiceCurrentRevision)).ToList();

                    TraceAggregator.Current.WriteLine("Nombre de patch(s) trouvé(s) de la bonne version et de révision supérieure : " + linkedPatchDescriptions.Count);
                    // File locations must be set before the next loop, which reads each package
                    // from FileLocation.Address.
                    foreach (InternalPatchDescription linkedDesc in linkedPatchDescriptions)
                    {
                        // Linking offline informtations.
                        linkedDesc.FileLocation = new UpdateFileLocation { Protocol = FileTransferProtocol.File, Address = this.GetUpdatePath(linkedDesc.PackageUpdateInformations.PackageDescription) };
                    }

                    // The index-built description, which carries only the Id, is replaced by the
                    // one read from the package file. This reads every selected package from disk;
                    // a missing or unreadable file throws out of this method.
                    foreach (InternalPatchDescription linkedDesc in linkedPatchDescriptions)
                    {
                        PackageUpdate offlineDescription = GetOffLineDescriptionFromPackage(linkedDesc.FileLocation.Address);
                        linkedDesc.PackageUpdateInformations = offlineDescription;
                    }

                    return linkedPatchDescriptions;
                }
            }

            // An unknown application, or one without a Patches node, yields an empty list rather
            // than null.
            return new List<InternalPatchDescription>();
        }

        /// <summary>
        /// Gets the params updates.
        /// </summary>
        /// <param name="infos">The infos.</param>
        /// <returns> Liste de mises a jour parametrée</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public List<InternalPackageUpdateInfos> GetParamsUpdates(DeploymentProviderInfos infos)
        {
            Requires.NotNull(infos, "infos");
            List<InternalPackageUpdateInfos> locatedUpdates = new List<InternalPackageUpdateInfos>();

            // Any failure while reading the index or the packages is logged and swallowed. The
            // caller then gets the updates collected so far, possibly none, never an exception.
            lock (_lock)
            {
                try
                {
                    TraceAggregator.Current.WriteLine("Récupération des mises à jours de paramétrage pour l'application "
                        + infos.ApplicationInfos.ApplicationName + " V" + infos.ApplicationInfos.Version);

                    // Params packages are filtered by version range and OS range in
                    // CheckParamUpdate before they reach this list.
                    List<PackageUpdate> updates = this.GetCompatibleParamsDescriptions(infos);
                    if (updates.Any())
                    {
                        foreach (PackageUpdate description in updates)
                        {
                            InternalPackageUpdateInfos infosToAdd = new InternalPackageUpdateInfos
                            {
                                FileLocation = new UpdateFileLocation
                                {
                                    Protocol = FileTransferProtocol.File,
                                    Address = this.GetUpdatePath(description.PackageDescription),
                                },
                                PackageUpdateInformations = description,
                            };
                            locatedUpdates.Add(infosToAdd);
                            // A null Title is printed as [NULL] in the trace.
                            TraceAggregator.Current.WriteLine("Paquet récupéré : " + description.PackageDescription.Id + " nommé \"" + (description.PackageDescription.Title ?? ("[NULL]")) + "\"");
                        }
                    }
                    else
                    {
                        TraceAggregator.Current.WriteLine("Pas de paquets de paramétrage.");
                    }
                }
                catch (Exception e)
                {
                    TraceAggregator.Current.WriteLine("Erreur lors de la lecture du repository : " + e.Message);
                    // no-op .... Problèmes de fichier corrompu... délivrer une réponse vide...
                }
            }

            return locatedUpdates;
        }

        /// <summary>
        /// Synchronise l'index ainsi que le fichier.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void UpdateRepository()
        {
            string indexFilePath = Path.Combine(this.RepositoryFolder, INDEX_FILE);

            // Probe load only, to detect a corrupt index before importing. The loaded document is
            // discarded.
            try
            {
                new XmlDocument().Load(indexFilePath);
            }
            catch (DirectoryNotFoundException)
            {
                // Le repository n'a jamais été initialisé --> ok
            }

            catch
            {
                // Any other load failure moves every repository file back to the download folder
                // and deletes the index. The loop below then re-imports them into a fresh index.
                this.RestoreIndex(indexFilePath);
            }

            lock (_majRepLock)
            {
                InitializeFileTree();

                TraceAggregator.Current.WriteLine("Mise à jour du repository.");
                List<InternalPackageDescription> packageFileToHandle = new List<InternalPackageDescription>();
                // Checksum files sitting beside downloaded packages are skipped. Files whose
                // header cannot be read are skipped too and stay in the download folder.
                foreach (string package in Directory.GetFiles(DeploymentService.UpdaterFolder))
                {
                    if (!package.EndsWith(DeploymentConst.SetupCheckSumExtention, StringComparison.Ordinal))
                    {
                        SetupPackageType? header = ReadHeader(package);
                        if (header.HasValue)
                        {
                            packageFileToHandle.Add(new InternalPackageDescription { PackageType = header.Value, FilePath = package });
                        }
                    }
                }

                foreach (InternalPackageDescription internalPackage in packageFileToHandle)
                {
                    try
                    {
                        // Ajout du paquet.
                        SetupPackageManagerBase packageManager =
                            SetupPackageManagerFactory.GetSetupPackageManager(internalPackage.PackageType);
                        // An empty result means nothing was produced to import. The source is
                        // still cleaned below.
                        string updatedPackagePath = packageManager.TransformToPackage(internalPackage.FilePath);
                        if (!string.IsNullOrEmpty(updatedPackagePath))
                        {
                            SetupDescription description = GetSetupDescriptionFromPackage(updatedPackagePath);
                            // A package without a readable description or application name is
                            // skipped before CleanPackageSource, so its download file stays where
                            // it is.
                            if (description == null || string.IsNullOrEmpty(description.ApplicationName))
                            {
                                continue;
                            }

                            this.AddPackage(description, updatedPackagePath);
                        }

                        // Suppression du fichier de téléchargement (setupPackage ou SetupCandidates).
                        packageManager.CleanPackageSource(internalPackage.FilePath);
                    }
                    catch (Exception e)
                    {
                        TraceAggregator.Current.WriteLine("Erreur lors de l'import d'un paquet depuis le dossier de téléchargement : " + e.Message);
                        // no-Op, pas de mise à jour uniquement, le service ne traite pas le fichier pour autant.
                    }
                }
            }
        }

        /// <summary>
        /// Récupère le chemin absolu du paquet décrit par l'objet passé en paramètre
        /// </summary>
        /// <param name="setupDescription">Description du paquet </param>
        /// <returns>le chemin absolu du paquet décrit par l'objet passé en paramètre</returns>
        internal string GetUpdatePath(SetupDescription setupDescription)
        {
            Requires.NotNull(setupDescription, "setupDescription");
            // The repository file name is the package Id followed by the package extension.
            // AddPackage, GetOffLineDescription and RemovePackage use the same naming.
            string packageFilePath = setupDescription.Id.ToString() + DeploymentConst.SetupPackageExtention;
            return PathUtils.GetAbsolutePath(Path.Combine(this.RepositoryFolder, packageFilePath));
        }

        /// <summary>
        /// Initializes the file tree.
        /// </summary>
        internal void InitializeFileTree()
        {
            if (!Directory.Exists(DeploymentService.UpdaterFolder))
            {
                Directory.CreateDirectory(DeploymentService.UpdaterFolder);
            }

            if (!Directory.Exists(DeploymentService.ParamsFolder))
            {
                Directory.CreateDirectory(DeploymentService.ParamsFolder);
            }

            if (!Directory.Exists(this.RepositoryFolder))
            {
                Directory.CreateDirectory(this.RepositoryFolder);
            }

            string indexFilePath = Path.Combine(this.RepositoryFolder, INDEX_FILE);
            if (!File.Exists(indexFilePath))
            {
                CreateIndexFile(indexFilePath);
            }
        }

        /// <summary>
        /// Gets  the check sum file.
        /// </summary>
        /// <param name="packageFileName">Name of the package file.</param>
        /// <returns>
        /// </returns>
        private static string GetCheckSumFile(string packageFileName)
        {
            string packageCheckSumFileName = packageFileName + DeploymentConst.SetupCheckSumExtention;

            // An existing checksum file is reused as is; the hash is computed only when the file
            // is absent.
            if (!File.Exists(packageCheckSumFileName))
            {
                string key = FilesCompare.GenerateHashKey(packageFileName);
                using (StreamWriter file = File.CreateText(packageCheckSumFileName))
                {
                    file.Write(key);
                }
            }

            return packageCheckSumFileName;
        }

        /// <summary>
        /// Adds the package.
        /// </summary>
        /// <param name="description">Description of the package to add.</param>
        /// <param name="packageFileName">Name of the package file.</param>
        private void AddPackage(SetupDescription description, string packageFileName)
        {
            Requires.NotNull(description, "description");

            // Ressources du paquet
            string packageFile = Path.Combine(this.RepositoryFolder, description.Id.ToString() + DeploymentConst.SetupPackageExtention);
            string packageCheckSumFile = packageFile + DeploymentConst.SetupCheckSumExtention;
            string AppName = description.ApplicationName;

            // Ressources index
            string indexFilePath = Path.Combine(this.RepositoryFolder, INDEX_FILE);

            string packageCheckSumFileName = GetCheckSumFile(packageFileName);

            // Vérification de la présence sur le disque pour déterminer si c'est une mise à jour
            if (File.Exists(packageFile))
            {
                bool isSamePackage = FilesCompare.HashCompareFile(packageCheckSumFileName, packageCheckSumFile);
                File.Delete(packageCheckSumFile);
                File.Delete(packageFile);

                // Equal hashes mean the index entry already describes this package, so only the
                // files are moved in.
                if (isSamePackage)
                {
                    File.Move(packageCheckSumFileName, packageCheckSumFile);

                    File.Move(packageFileName, packageFile);

                    // Le fichier index n'a jamais changé --> on sort
                    return;
                }
            }

            XmlDocument indexDocument = this.LoadRepositoryIndex(indexFilePath);
            string applicationNodePath = string.Format(CultureInfo.InvariantCulture, ".//Application[@Name = \"{0}\"]", AppName);

            // The application node is created with empty Setups, Patches and Params children. The
            // SelectSingleNode calls below rely on those children existing.
            if (indexDocument.SelectSingleNode(applicationNodePath) == null)
            {
                CreateApplicationNode(indexDocument, AppName);
            }

            if (description.PackageDataType == SetupPackageType.Patch)
            {
                LayerDescription clientDescription;
                LayerDescription serviceDescription;
                // A patch without readable layer descriptions is not imported. The method returns
                // before anything is written or moved, so the file stays at its source path.
                if (LayerDescription.TryGetLayerDescriptionsFromPackage(packageFileName, out clientDescription, out serviceDescription))
                {
                    XmlNode newNodeContent = CreateNewPatchNode(indexDocument, description, clientDescription, serviceDescription);
                    XmlNode types = indexDocument.SelectSingleNode(applicationNodePath + "/Patches");
                    XmlNode result =
                        indexDocument.SelectSingleNode(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                ".//Application[@Name = \"{0}\"]/Patches/Patch[@Id = \"{1}\"]",
                                AppName,
                                description.Id));
                    // An existing node with the same Id is replaced, so a package Id appears at
                    // most once per section.
                    if (result == null && newNodeContent != null)
                    {
                        types.AppendChild(newNodeContent);
                    }
                    else
                    {
                        types.ReplaceChild(newNodeContent, result);
                    }
                }
                else
                {
                    return;
                }
            }
            else if (description.PackageDataType == SetupPackageType.Params)
            {
                XmlNode newNodeContent = CreateNewParamsNode(indexDocument, description);

                XmlNode types = indexDocument.SelectSingleNode(applicationNodePath + "/Params");
                XmlNode result =
                    indexDocument.SelectSingleNode(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            ".//Application[@Name = \"{0}\"]/Params/Param[@Id = \"{1}\"]",
                            AppName,
                            description.Id));
                if (result == null)
                {
                    types.AppendChild(newNodeContent);
                }
                else
                {
                    types.ReplaceChild(newNodeContent, result);
                }
            }
            else
            {
                // Model ids are read from the package archive itself; an empty list produces a
                // Setup that matches every model in GetSetupUpdates.
                IList<string> modelList = GetModelIdList(packageFileName);
                XmlNode newNodeContent = CreateNewSetupNode(indexDocument, description, modelList);

                XmlNode types = indexDocument.SelectSingleNode(applicationNodePath + "/Setups");
                XmlNode result =
                    indexDocument.SelectSingleNode(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            ".//Application[@Name = \"{0}\"]/Setups/Setup[@Id = \"{1}\"]",
                            AppName,
                            description.Id));
                if (result == null)
                {
                    types.AppendChild(newNodeContent);
                }
                else
                {
                    types.ReplaceChild(newNodeContent, result);
                }
            }

            // The index is saved before the files are moved. If a move fails, the index already
            // lists a package whose file is not in the repository yet.
            WriteToXML(indexFilePath, indexDocument);
            File.Move(packageCheckSumFileName, packageCheckSumFile);

            File.Move(packageFileName, packageFile);
        }

        /// <summary>
        /// Suppression d'un paquet du repository.
        /// </summary>
        /// <param name="packageFile">Paquet à supprimer.</param>
        internal static void RemovePackage(string packageFile)
        {
            // Each file is removed only if present, so a package without a checksum file, or
            // already removed, does not throw.
            if (File.Exists(packageFile))
            {
                DeleteFileWithRetry(packageFile);
            }

            if (File.Exists(packageFile + DeploymentConst.SetupCheckSumExtention))
            {
                DeleteFileWithRetry(packageFile + DeploymentConst.SetupCheckSumExtention);
            }
        }

        /// <summary>
        /// Gets the model id list.
        /// </summary>
        /// <param name="packageFileName">Name of the package file.</param>
        /// <returns>
        /// list of available models.
        /// </returns>
        internal static IList<string> GetModelIdList(string packageFileName)
        {
            IList<string> modelList = new List<string>();
            // Every archive entry whose name ends with "modele", case-insensitively, contributes
            // at most one id. That id is the first line matching Value={...} in the entry.
            using (ZipArchive archive = ZipFile.OpenRead(packageFileName))
            {
                foreach (ZipArchiveEntry zipArchiveEntry in
                    archive.Entries)
                {
                    if (zipArchiveEntry.FullName.EndsWith(ModelExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        using (StreamReader sr = new StreamReader(zipArchiveEntry.Open()))
                        {
                            string modelId = string.Empty;
                            // Reading stops at the first match, so later lines of the entry are
                            // not parsed.
                            while (!sr.EndOfStream && string.IsNullOrEmpty(modelId))
                            {
                                string text = sr.ReadLine();
                                // .* is greedy, so on a line with several closing braces the
                                // capture runs to the last one.
                                Regex reg = new Regex("Value=\\{(.*)\\}", RegexOptions.IgnoreCase);

                                if (reg.Match(text).Success)
                                {
                                    modelId = reg.Match(text).Groups[1].Value;
                                }
                            }

                            // An entry with no matching line adds nothing to the list, rather than
                            // an empty id.
                            if (!string.IsNullOrEmpty(modelId))
                            {
                                // Stored upper-cased so the index comparison in GetSetupUpdates is
                                // case-insensitive in effect.
                                modelList.Add(modelId.ToUpperInvariant());
                            }
                        }
                    }
                }
            }

            return modelList;
        }

        /// <summary>
        /// Restore index manually by adding all files in the repository to the updater folder.
        /// </summary>
        /// <param name="indexFilePath">The index file path.</param>
        internal void RestoreIndex(string indexFilePath)
        {
            // The index is deleted first. Every file in the repository, packages and checksum
            // files alike, is then moved back to the download folder to be imported again by
            // UpdateRepository.
            DeleteFileWithRetry(indexFilePath);

            // Restauration du fichier index en reconstruisant le fichier manuellement.
            foreach (string packagePath in Directory.GetFiles(this.RepositoryFolder))
            {
                string destPath = Path.Combine(DeploymentService.UpdaterFolder, Path.GetFileName(packagePath));
                // A file of the same name already in the download folder is overwritten by the
                // repository copy.
                if (File.Exists(destPath))
                {
                    DeleteFileWithRetry(destPath);
                }

                File.Move(packagePath, destPath);
            }
        }

        /// <summary>
        /// Delete file with a sleep of 5 seconds in case of exception.
        /// </summary>
        /// <param name="fileToDelete">The file to delete.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static void DeleteFileWithRetry(string fileToDelete)
        {
            try
            {
                // Exactly one retry, after five seconds, to let another process release the file.
                // If the retry also fails, the exception reaches the caller.
                File.Delete(fileToDelete);
            }
            catch
            {
                Thread.Sleep(5000);
                File.Delete(fileToDelete);
            }
        }

        /// <summary>
        /// Charges l'index. Si le fichier n'existe pas il est créé.
        /// </summary>
        /// <param name="indexFilePath">Chemin du fichier d'Index à charger.</param>
        /// <returns>Index chargé.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private XmlDocument LoadRepositoryIndex(string indexFilePath)
        {
            XmlDocument indexDocument = new XmlDocument();

            // Affectation du document xml à celui existant dans le dossier du service.
            try
            {
                // On any load failure the index is rebuilt from the packages and then loaded
                // again. If this second load fails, its exception is not caught here.
                indexDocument.Load(indexFilePath);
            }
            catch
            {
                this.RestoreIndex(indexFilePath);
                this.UpdateRepository();
                indexDocument.Load(indexFilePath);
            }

            return indexDocument;
        }

        /// <summary>
        /// Create an application node for the given document.
        /// </summary>
        /// <param name="indexDocument">The index document.</param>
        /// <param name="applicationName">Node name to create.</param>
        private static void CreateApplicationNode(XmlDocument indexDocument, string applicationName)
        {
            XmlNode node = indexDocument.CreateNode(XmlNodeType.Element, ApplicationAtt, null);
            node.AddAttribute(indexDocument, NameAttribute, applicationName);
            node.AppendChild(indexDocument.CreateNode(XmlNodeType.Element, "Setups", null));

            node.AppendChild(indexDocument.CreateNode(XmlNodeType.Element, "Patches", null));

            node.AppendChild(indexDocument.CreateNode(XmlNodeType.Element, "Params", null));

            // Expects the SetupRepository root that CreateIndexFile writes.
            indexDocument.SelectSingleNode(".//SetupRepository").AppendChild(node);
        }

        /// <summary>
        /// Creates the index file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private static void CreateIndexFile(string filePath)
        {
            XmlDocument document = new XmlDocument();
            XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "utf-8", null);
            document.AppendChild(newChild);
            XmlNode nodes = document.CreateNode(XmlNodeType.Element, "SetupRepository", null);
            // The root carries the index format version, INDEX_VERSION.
            nodes.AddAttribute(document, VersionAttName, INDEX_VERSION);
            document.AppendChild(nodes);
            WriteToXML(filePath, document);
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="indexfile">The index file path.</param>
        /// <param name="indexDocument">The index document.</param>
        private static void WriteToXML(string indexfile, XmlDocument indexDocument)
        {
            // The file is written in UTF-8 with indentation, and overwritten if it exists.
            using (XmlTextWriter xtw = new XmlTextWriter(indexfile, Encoding.UTF8))
            {
                xtw.Formatting = Formatting.Indented;

                indexDocument.Save(xtw);
            }
        }

        /// <summary>
        /// Create a new setup package node.
        /// </summary>
        /// <param name="index">The XML document telles que our index.</param>
        /// <param name="description">Package description.</param>
        /// <param name="modelList">The model id list.</param>
        /// <returns>
        /// New node.
        /// </returns>
        private static XmlNode CreateNewSetupNode(XmlDocument index, SetupDescription description, IList<string> modelList)
        {
            XmlNode newNodeContent = index.CreateNode(XmlNodeType.Element, Setup, null); //// Crée le noeud pour le paquet à ajouter
            CreateSetupAttributes(newNodeContent, index, description);

            XmlNode osVersions = index.CreateNode(XmlNodeType.Element, OSVersions, null);

            foreach (string setupOsVersion in description.OSVersions)
            {
                XmlNode osVersionNode = index.CreateNode(XmlNodeType.Element, OSVersion, null);
                osVersionNode.InnerText = setupOsVersion;
                osVersions.AppendChild(osVersionNode);
            }

            newNodeContent.AppendChild(osVersions);

            // An empty ModelIds element is still written. Only ModelId children matter to the
            // query in GetSetupUpdates.
            XmlNode modeles = index.CreateNode(XmlNodeType.Element, ModelIds, null);

            foreach (string modelNode in modelList)
            {
                XmlNode modelIdNode = index.CreateNode(XmlNodeType.Element, ModelId, null);
                modelIdNode.InnerText = modelNode;
                modeles.AppendChild(modelIdNode);
            }

            newNodeContent.AppendChild(modeles);
            return newNodeContent;
        }

        /// <summary>
        /// Create the attribute list of a setup package node.
        /// </summary>
        /// <param name="setupNode">The setup node.</param>
        /// <param name="index">The XML index document.</param>
        /// <param name="description">The setup description.</param>
        private static void CreateSetupAttributes(XmlNode setupNode, XmlDocument index, SetupDescription description)
        {
            setupNode.AddAttribute(index, IdAttName, description.Id.ToString());
            setupNode.AddAttribute(index, MinVersionAttName, description.VersionMin);
            setupNode.AddAttribute(index, MaxVersionAttName, description.VersionMax);
            try
            {
                // Dates are written in the current culture, so the index text depends on the
                // machine's regional settings.
                setupNode.AddAttribute(
                    index,
                    "MinDate",
                    description.ValidityMinDate.ToString(CultureInfo.CurrentCulture));
            }
            catch (FormatException)
            {
                setupNode.AddAttribute(
                    index,
                    "MinDate",
                    default(DateTime).ToString(CultureInfo.CurrentCulture));
            }

            try
            {
                // An unset maximum date, default(DateTime), is written as DateTime.MaxValue,
                // meaning no upper bound.
                if (description.ValidityMaxDate.Equals(default(DateTime)))
                {
                    setupNode.AddAttribute(
                        index,
                        "MaxDate",
                        DateTime.MaxValue.ToString(CultureInfo.CurrentCulture));
                }
                else
                {
                    setupNode.AddAttribute(
                        index,
                        "MaxDate",
                        description.ValidityMaxDate.ToString(CultureInfo.CurrentCulture));
                }
            }
            catch (FormatException)
            {
                setupNode.AddAttribute(
                    index,
                    "MaxDate",
                    DateTime.MaxValue.ToString(CultureInfo.CurrentCulture));
            }

            setupNode.AddAttribute(index, VersionAttName, description.Version);
            setupNode.AddAttribute(index, "FullSetup", description.FullSetup.ToString());
            setupNode.AddAttribute(
                index,
                "ImportantUpdate",
                (description.UpdateType == SetupUpdateLevel.Critical).ToString(CultureInfo.CurrentCulture));
            setupNode.AddAttribute(index, "Platform", description.Platform.ToString());
        }

        /// <summary>
        /// Update the current package list to see if any new packages are available.
        /// </summary>
        /// <param name="acquiredSetupIdList">List of setup packages already available in the repository.</param>
        /// <returns>
        /// A list of
        ///   <see cref="PackageUpdate"/>
        /// containing informations on wheteher or nor the program needs the concerned package,
        /// plus a package description</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private List<PackageUpdate> UpdatePackageList(IEnumerable<string> acquiredSetupIdList)
        {
            List<PackageUpdate> availablePackages = new List<PackageUpdate>();

            // A single server call is made for all ids at once.
            PackageUpdateTransfers updateTransfer = DeploymentService.GetUpdatedDescriptions(acquiredSetupIdList.ToList());

            // Any connection issue discards the whole batch, including descriptions that would be
            // available locally.
            if (updateTransfer.HadConnectionIssues)
            {
                TraceAggregator.Current.WriteLine("Erreur lors de la demande des descriptions des paquets : problème de connexion");
                return availablePackages;
            }

            foreach (PackageUpdateTransfer transfer in updateTransfer.PackageUpdates)
            {
                try
                {
                    if (transfer.PackageLocation == PackageLocation.Server)
                    {
                        availablePackages.Add(transfer.PackageUpdate);
                    }
                    else
                    {
                        // Packages the server does not mark as server-located are read from the
                        // repository file with the same Id. A missing file is logged by the catch
                        // below and skipped.
                        PackageUpdate offLinePackage = GetOffLineDescription(transfer.PackageId.ToString());
                        if (offLinePackage != null)
                        {
                            availablePackages.Add(offLinePackage);
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceAggregator.Current.WriteLine("An error occurred while acquiring package descriptions : " + e);
                }
            }

            return availablePackages;
        }

        /// <summary>
        /// Queries the remote or local repository to get a description for the package specified by <see cref="IdValue"/>.
        /// </summary>
        /// <param name="IdValue">Id of the package whose description you need.</param>
        /// <param name="hadConnectionIssues">Has the service had any troubles connecting to the server</param>
        /// <param name="hasBeenValuedByDownloadServer">Has the description been found on the server or on the local repository</param>
        /// <returns>
        /// A new PackageUpdate object.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal PackageUpdate GetUpdatedPackageDescription(string IdValue, out bool hadConnectionIssues, out bool hasBeenValuedByDownloadServer)
        {
            PackageUpdate updatedPackageDescription;

            // The server description wins when there is one. The local package is read only when
            // the server returns nothing.
            PackageUpdate serverDescription = DeploymentService.GetUpdatedDescription(IdValue, out hadConnectionIssues);

            if (serverDescription != null)
            {
                hasBeenValuedByDownloadServer = true;
                updatedPackageDescription = serverDescription;
            }
            else
            {
                hasBeenValuedByDownloadServer = false;
                try
                {
                    updatedPackageDescription = this.GetOffLineDescription(IdValue);
                }
                catch (FileNotFoundException)
                {
                    // Both an absent package file and any other read error give null, with both
                    // out flags already set.
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            // In disconnected mode every description found is marked valid, and reported as
            // server-valued with no connection issue.
            if (DeploymentService.AllowDisconectedUpdates)
            {
                hadConnectionIssues = false;
                hasBeenValuedByDownloadServer = true;
                updatedPackageDescription.IsValid = true;
            }

            return updatedPackageDescription;
        }

        /// <summary>
        /// Queries the remote or local repository to get a description for the package specified by <see cref="IdValue"/>.
        /// </summary>
        /// <param name="IdValues">Id of the package whose description you need.</param>
        /// <returns>
        /// A new PackageUpdate object.
        /// </returns>
        internal PackageUpdateTransfers GetUpdatedPackageDescriptions(List<string> IdValues)
        {
            PackageUpdateTransfers updatedPackageDescriptions = DeploymentService.GetUpdatedDescriptions(IdValues);

            if (updatedPackageDescriptions.PackageUpdates != null)
            {
                // Each entry not located on the server is replaced by its local description, or
                // marked NotFound when none can be read.
                updatedPackageDescriptions.PackageUpdates.ForEach(this.GetOfflinePackagesWhereNecessary);
            }

            // In disconnected mode connection issues are ignored, so callers still use the
            // descriptions gathered.
            if (DeploymentService.AllowDisconectedUpdates)
            {
                updatedPackageDescriptions.HadConnectionIssues = false;
            }

            return updatedPackageDescriptions;
        }

        /// <summary>
        /// Gets the offline description when the description has been marked as being on the local repository.
        /// </summary>
        /// <param name="description">The description.</param>
        private void GetOfflinePackagesWhereNecessary(PackageUpdateTransfer description)
        {
            // Es-ce que le client test l’update sur le serveur?
            if (description.PackageLocation != PackageLocation.Server)
            {
                string packageId = description.PackageId.ToString();
                description.PackageUpdate = this.GetOfflinePackage(packageId);
                // A local read failure gives a null PackageUpdate and the NotFound location, which
                // IsUpdateDataValid then rejects.
                description.PackageLocation = description.PackageUpdate == null ? PackageLocation.NotFound : PackageLocation.Local;

                TraceAggregator.Current.WriteLine("Recherche hors ligne du paquet : " + packageId + " - " + (description.PackageUpdate != null ? "Trouvé" : "Pas trouvé"));
            }

            // In disconnected mode every entry found is forced to Server location and marked
            // valid; an entry not found stays NotFound.
            if (DeploymentService.AllowDisconectedUpdates && description.PackageUpdate != null)
            {
                description.PackageLocation = PackageLocation.Server;
                description.PackageUpdate.IsValid = true;
            }
        }

        /// <summary>
        /// Queries the local repository to get a description for the package specified by <see cref="id"/>.
        /// </summary>
        /// <param name="id">Id of the package whose description you need.</param>
        /// <returns>
        /// A new PackageUpdate object.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private PackageUpdate GetOfflinePackage(string id)
        {
            // Any read error, not only a missing file, becomes null so that one bad package does
            // not fail the batch.
            PackageUpdate updatedPackageDescription;
            try
            {
                updatedPackageDescription = this.GetOffLineDescription(id);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }

            return updatedPackageDescription;
        }

        /// <summary>
        /// Queries the local repository to get a description for the package specified by <see cref="IdValue"/>.
        /// </summary>
        /// <param name="IdValue">Id of the package whose description you need.</param>
        /// <returns>
        /// A new PackageUpdate object.
        /// </returns>
        internal PackageUpdate GetOffLineDescription(string IdValue)
        {
            return GetOffLineDescriptionFromPackage(Path.Combine(this.RepositoryFolder, IdValue + DeploymentConst.SetupPackageExtention));
        }

        /// <summary>
        /// Gets the off line description from package.
        /// </summary>
        /// <param name="packageFilePath">The package file path.</param>
        /// <returns>
        /// A new PackageUpdate object.
        /// </returns>
        private static PackageUpdate GetOffLineDescriptionFromPackage(string packageFilePath)
        {
            // Validity is derived from the package content alone, because no server verdict is
            // available offline.
            SetupDescription packageDecription = SetupPackageHelper.GetDescription(packageFilePath);
            bool isValid = false;

            // C’est normal, les paquets de paramétrages sont des setup complet.
            if (packageDecription.IsGenerated)
            {
                isValid = true;
            }

            // Paquet de patch contenant des descriptions de paquets
            else if (packageDecription.PackageDataType == SetupPackageType.Patch && packageDecription.PackagesDescriptions.Any())
            {
                isValid = true;
            }

            // Sinon si c’est un paquet de set up avec le flag mis a false, on considère que le paquet est APPSSv3 donc l'eval_check.xml a été mis à jour
            else if (packageDecription.PackageDataType == SetupPackageType.Setup && !packageDecription.FullSetup)
            {
                isValid = true;
            }

            // Disconnected mode overrides every rule above.
            if (DeploymentService.AllowDisconectedUpdates)
            {
                isValid = true;
            }

            PackageUpdate offLinePackageDescription = new PackageUpdate
            {
                PackageDescription = packageDecription,
                ExecutionInfos = null,
                Properties = new Dictionary<string, string>(),
                IsValid = isValid,
            };

            if (packageDecription.PackageDataType == SetupPackageType.Patch)
            {
                // Ajout des versions client et serveur du patch pour que Deployment Slave puisse en tenir compte dans sa décision de remonter l'information de mise à jour disponible.
                LayerDescription clientDescription;
                LayerDescription servicesDescription;
                LayerDescription.GetLayerDescriptionsFromPackage(packageFilePath, out clientDescription, out servicesDescription);

                // -1 stands for an absent layer. The highest patch revision is the layer's
                // revision, while the lowest MinRevision and the lowest breaking revision are
                // kept. Example: revisions 3 and 5 with MinRevision 1 and 2 give ClientRevision 5
                // and ClientMinRevision 1.
                int clientRevision = clientDescription != null ? clientDescription.Patches.Max(clientLayer => clientLayer.Revision) : -1;
                int clientMinRevision = -1;
                int clientBreakingRevision = -1;
                if (clientRevision != -1)
                {
                    clientMinRevision = clientDescription.Patches.Min(clientLayer => clientLayer.MinRevision);
                    clientBreakingRevision = clientDescription.Patches.Min(clientLayer => clientLayer.LastCompatibilityBreakingServicesRevision);
                }

                int servicesRevision = -1;
                int servicesMinRevision = -1;
                int servicebBreakingRevision = -1;
                // Same rule for the services layer, with -1 when the package carries no services
                // layer.
                servicesRevision = servicesDescription != null ? servicesDescription.Patches.Max(servicesLayer => servicesLayer.Revision) : -1;
                if (servicesRevision != -1)
                {
                    servicesMinRevision = servicesDescription.Patches.Min(servicesLayer => servicesLayer.MinRevision);
                    servicebBreakingRevision = servicesDescription.Patches.Min(servicesLayer => servicesLayer.LastCompatibilityBreakingServicesRevision);
                }

                // Property keys mix the index attribute names with plain literals. Readers of
                // these properties must use the same keys.
                offLinePackageDescription.Properties.Add(ClientRevisionAttName, clientRevision.ToString(CultureInfo.InvariantCulture));
                offLinePackageDescription.Properties.Add("ClientMinRevision", clientMinRevision.ToString(CultureInfo.InvariantCulture));
                offLinePackageDescription.Properties.Add("ClientBreakingRevision", clientBreakingRevision.ToString(CultureInfo.InvariantCulture));
                offLinePackageDescription.Properties.Add(ServicesRevisionAttName, servicesRevision.ToString(CultureInfo.InvariantCulture));
                offLinePackageDescription.Properties.Add("ServicesMinRevision", servicesMinRevision.ToString(CultureInfo.InvariantCulture));
                offLinePackageDescription.Properties.Add("ServicesBreakingRevision", servicebBreakingRevision.ToString(CultureInfo.InvariantCulture));
            }

            return offLinePackageDescription;
        }

        /// <summary>
        /// Create a param package node.
        /// </summary>
        /// <param name="index">Xml XmlDocument instance.</param>
        /// <param name="description">Package description.</param>
        /// <returns>
        /// New params node.
        /// </returns>
        private static XmlNode CreateNewParamsNode(XmlDocument index, SetupDescription description)
        {
            XmlNode newNodeContent = index.CreateNode(XmlNodeType.Element, ParamsNodeName, null);
            // Params nodes carry only the Id and the version range. The OS range and the validity
            // are read later, from the package and the server description.
            newNodeContent.AddAttribute(index, IdAttName, description.Id);

            newNodeContent.AddAttribute(index, MinVersionAttName, description.VersionMin);
            newNodeContent.AddAttribute(index, MaxVersionAttName, description.VersionMax);
            return newNodeContent;
        }

        /// <summary>
        /// Create patch node.
        /// </summary>
        /// <param name="index">Xml XmlDocument instance.</param>
        /// <param name="description">Package description object.</param>
        /// <param name="clientDescription">The client patch section layer description.</param>
        /// <param name="serviceDescription">The service patch section layer description.</param>
        /// <returns>
        /// Patch XmlNode object
        /// </returns>
        private static XmlNode CreateNewPatchNode(XmlDocument index, SetupDescription description, LayerDescription clientDescription, LayerDescription serviceDescription)
        {
            bool isClientLayer = clientDescription != null;
            bool isServicesLayer = serviceDescription != null;

            Guid requiredModeleId = Guid.Empty;
            // Client and services layers must agree on a single required model id. Otherwise no
            // node is created and null is returned.
            if (!LayerDescription.TryGetRequiredModeleId(clientDescription, serviceDescription, out requiredModeleId))
            {
                // Should not happen (the updater tool check wheter there is more than modele but it does not forbid a patch to have 2 différent modeles... it will be up to the UpdaterService in a version after 1.17.3)
                TraceAggregator.Current.WriteLine("Erreur lors de la lecture du patch, les patchs contiennent des ModeleIds différents.");
                return null;
            }

            XmlNode newNodeContent = index.CreateNode(XmlNodeType.Element, Patch, null);
            newNodeContent.AddAttribute(index, IdAttName, description.Id);

            newNodeContent.AddAttribute(index, VersionAttName, description.Version);
            newNodeContent.AddAttribute(index, ModeleIdAttName, requiredModeleId);
            // -1 marks an absent layer, matching the defaults used when the package is read
            // offline. The minimum of MinRevision and the maximum of Revision over the layer's
            // patches are stored.
            newNodeContent.AddAttribute(index, ClientMinRevisionAttName, isClientLayer ? clientDescription.Patches.Min(P => P.MinRevision).ToString(CultureInfo.InvariantCulture) : "-1");
            newNodeContent.AddAttribute(index, ClientRevisionAttName, isClientLayer ? clientDescription.Patches.Max(P => P.Revision).ToString(CultureInfo.InvariantCulture) : "-1");
            // For the breaking revision the index stores the maximum over the patches, while
            // GetOffLineDescriptionFromPackage reports the minimum.
            newNodeContent.AddAttribute(
                index,
                ClientLastCompatibilityBreakingServicesRevisionAttName,
                isClientLayer ? clientDescription.Patches.Max(P => P.LastCompatibilityBreakingServicesRevision) : -1);

            newNodeContent.AddAttribute(index, ServicesMinRevisionAttName, isServicesLayer ? serviceDescription.Patches.Min(P => P.MinRevision) : -1);
            newNodeContent.AddAttribute(index, ServicesRevisionAttName, isServicesLayer ? serviceDescription.Patches.Max(P => P.Revision) : -1);
            newNodeContent.AddAttribute(
                index,
                ServicesLastCompatibilityBreakingServicesRevisionAttName,
                isServicesLayer ? serviceDescription.Patches.Max(P => P.LastCompatibilityBreakingServicesRevision) : -1);

            return newNodeContent;
        }

        /// <summary>
        /// Gets the compatible params descriptions.
        /// </summary>
        /// <param name="infos">The deployment provider informations.</param>
        /// <returns>A list of params pkg descriptions.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString")]
        private List<PackageUpdate> GetCompatibleParamsDescriptions(DeploymentProviderInfos infos)
        {
            string indexFilePath = Path.Combine(this.RepositoryFolder, INDEX_FILE);
            XmlDocument indexDocument = this.LoadRepositoryIndex(indexFilePath);
            string applicationName = infos.ApplicationInfos.ApplicationName;

            // The full application name is tried first, then its radical form, the reverse of the
            // order in GetPatchUpdates.
            XmlElement applicationNode = indexDocument.GetElementsByTagName(ApplicationAtt)
                                                          .OfType<XmlElement>().FirstOrDefault(node =>
                string.Equals(node.GetAttributeValue<string>(NameAttribute, AttributeRequirement.Mandatory), applicationName, StringComparison.OrdinalIgnoreCase));

            if (applicationNode == null)
            {
                applicationNode = indexDocument.GetElementsByTagName(ApplicationAtt)
                    .OfType<XmlElement>().FirstOrDefault(node =>
                    string.Equals(node.GetAttributeValue<string>(NameAttribute, AttributeRequirement.Mandatory), LayerDescription.GetRadicalApp(applicationName), StringComparison.OrdinalIgnoreCase));
            }

            if (applicationNode != null)
            {
                TraceAggregator.Current.WriteLine("Noeud applicatif trouvé.");
                XmlElement paramsNode = applicationNode.ChildNodes.OfType<XmlElement>().
                                                        FirstOrDefault(node =>
                                                                       node.Name.Equals("Params", StringComparison.Ordinal));
                if (paramsNode != null)
                {
                    List<XmlElement> paramNodes = paramsNode.ChildNodes.OfType<XmlElement>().Where(node => node.Name.Equals(ParamsNodeName, StringComparison.Ordinal)).ToList();
                    TraceAggregator.Current.WriteLine("Nombre de mises à jour trouvés dans le paramétrage local : " + paramNodes.Count);

                    // Server or local descriptions are fetched first. Each one is then checked
                    // against the client's version and OS before being returned.
                    return GetUpdatedParamsUpdatesData(paramNodes).Where(update => CheckParamUpdate(infos, update)).ToList();
                }
            }

            return new List<PackageUpdate>();
        }

        /// <summary>
        /// Reads the header of a updated package.
        /// </summary>
        /// <param name="packageFileName">Name of the package file.</param>
        /// <returns>
        /// Objet indiquant l’état
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static SetupPackageType? ReadHeader(string packageFileName)
        {
            SetupPackageType? result = null;
            try
            {
                // Only the package type is needed here. Any read failure is logged and yields
                // null, which makes UpdateRepository skip the file.
                SetupDescription description = SetupPackageHelper.GetDescription(packageFileName);

                result = description.PackageDataType;
            }
            catch (Exception)
            {
                TraceAggregator.Current.WriteLine(string.Format(CultureInfo.CurrentCulture, "Le fichier {0} ne contient pas d’entête, ou son entête est corrompue.", packageFileName));
            }

            return result;
        }

        /// <summary>
        /// Gets the setup description from package.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns>
        /// Description du setup reçu
        /// </returns>
        private static SetupDescription GetSetupDescriptionFromPackage(string packagePath)
        {
            return SetupPackageHelper.GetDescription(packagePath);
        }

        /// <summary>
        /// Verifies if the a param update is compatible with the client App.
        /// </summary>
        /// <param name="infos">Descriptions</param>
        /// <param name="update">The current parameter update</param>
        /// <returns>
        /// INdique si des param sont compatibles ou non
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool CheckParamUpdate(DeploymentProviderInfos infos, PackageUpdate update)
        {
            try
            {
                bool result = true;
                Version appVersion = new Version(infos.ApplicationInfos.Version);
                // Both bounds are inclusive. Example: a range from 2.0 to 2.5 accepts an
                // application at 2.5 and rejects one at 2.5.1. An unparsable version throws and is
                // caught below as incompatible.
                if (!(new Version(update.PackageDescription.VersionMin) <= appVersion
                      && new Version(update.PackageDescription.VersionMax) >= appVersion))
                {
                    return false;
                }

                ICollection<string> osVersionList = update.PackageDescription.OSVersions;
                Version min;
                Version max;
                // The OS check applies only when the package lists exactly two versions and both
                // parse; the first is taken as the minimum and the last as the maximum. Any other
                // list skips the OS check.
                if (osVersionList.Count == 2 && Version.TryParse(osVersionList.First(), out min) && Version.TryParse(osVersionList.Last(), out max))
                {
                    // The machine OS must fall within the range inclusively.
                    Version machineVersion =
                        Version.Parse(ExtendedOSHelper.GetCustomNumberVersion(infos.SetupInfos.OSMachine));
                    if (min > machineVersion || max < machineVersion)
                    {
                        return false;
                    }
                }

                return result;
            }
            catch (Exception exception)
            {
                TraceAggregator.Current.WriteLine("Erreur lors de la lecture du paquet " + update.PackageDescription.Id + Environment.NewLine + exception);
                return false;
            }
        }

        /// <summary>
        /// Gets the attribute id as a guid value.
        /// </summary>
        /// <param name="node">The XML node.</param>
        /// <returns>Guid value of id node attribute.</returns>
        private Guid GetIdGuid(XmlElement node)
        {
            return node.GetAttributeValue<Guid>(IdAttName);
        }

        /// <summary>
        /// Check if a given guid is not empty.
        /// </summary>
        /// <param name="updateId">Guid tested value.</param>
        /// <returns>
        /// True if not empty; false otherwise.
        /// </returns>
        private bool IdGuidIsNotEmpty(Guid updateId)
        {
            // The comparison goes through GuidHelper rather than the equality operator.
            return !GuidHelper.IsEqual(updateId, Guid.Empty);
        }

        /// <summary>
        /// Determines whether is update data valid the specified updated package.
        /// </summary>
        /// <param name="updatedPackage">The updated package.</param>
        /// <returns>
        /// Boolean
        /// </returns>
        private bool IsUpdateDataValid(PackageUpdateTransfer updatedPackage)
        {
            // An update is usable only if it was found, has a description, and is marked valid.
            return updatedPackage != null && updatedPackage.PackageLocation != PackageLocation.NotFound && updatedPackage.PackageUpdate != null && updatedPackage.PackageUpdate.IsValid;
        }

        /// <summary>
        /// Get the updated packages for a given list of XML param node quested from the remote server.
        /// </summary>
        /// <param name="paramNodes">Nodes of params</param>
        /// <returns>
        /// New package updates.
        /// </returns>
        private List<PackageUpdate> GetUpdatedParamsUpdatesData(List<XmlElement> paramNodes)
        {
            List<string> idList =
                paramNodes.Select(GetIdGuid).Where(IdGuidIsNotEmpty).Select(g => g.ToString()).ToList();
            PackageUpdateTransfers updatedData = this.GetUpdatedPackageDescriptions(idList);
            // A connection issue yields no params updates at all, unless disconnected mode cleared
            // the flag earlier in GetUpdatedPackageDescriptions.
            if (updatedData.HadConnectionIssues)
            {
                return new List<PackageUpdate>();
            }

            return
                updatedData.PackageUpdates.Where(IsUpdateDataValid).Select(
                    updatedData2 => updatedData2.PackageUpdate).ToList();
        }

        /// <summary>
        /// gets all  <see cref="InternalPatchDescription"/>s compatible with the specified version.
        /// </summary>
        /// <param name="applicationVersion">The version of the applicantion where we want patch updates</param>
        /// <param name="patchNodes">The Xml nodes that describe the patch</param>
        /// <returns>
        /// A list of all compatible
        ///   <see cref="InternalPatchDescription"/>
        ///   , the list will be empty if there is none.
        /// </returns>
        private static List<InternalPatchDescription> GetAvailablesPatchDescriptionsForVersion(Version applicationVersion, IEnumerable<XmlElement> patchNodes)
        {
            List<InternalPatchDescription> availablesDescriptions = new List<InternalPatchDescription>();
            foreach (XmlElement patch in patchNodes)
            {
                Version patchVersion = patch.GetAttributeValue<Version>(VersionAttName);
                if (patchVersion.Major == applicationVersion.Major && patchVersion.Minor == applicationVersion.Minor
                    && patchVersion.Build == applicationVersion.Build)
                {
                    // Both layers share the patch's single required model id, which
                    // CreateNewPatchNode guarantees when it writes the node.
                    Guid rMid = patch.GetAttributeValue<Guid>(ModeleIdAttName);
                    int clientMinRevision = patch.GetAttributeValue<int>(ClientMinRevisionAttName);
                    int clientRevision = patch.GetAttributeValue<int>(ClientRevisionAttName);
                    int clientBreakingRevision = patch.GetAttributeValue<int>(ClientLastCompatibilityBreakingServicesRevisionAttName);
                    int serviceMinRevision = patch.GetAttributeValue<int>(ServicesMinRevisionAttName);
                    int serviceRevision = patch.GetAttributeValue<int>(ServicesRevisionAttName);
                    int serviceBreakingRevision = patch.GetAttributeValue<int>(ServicesLastCompatibilityBreakingServicesRevisionAttName);
                    InternalPatchDescription candidatePatch = new InternalPatchDescription
                    {
                        PackageUpdateInformations = new PackageUpdate
                        {
                            PackageDescription = new SetupDescription { Id = patch.GetAttributeValue<Guid>(IdAttName) },
                        },
                        ClientDescription = new LayerPatchDescription
                        {
                            Revision = clientRevision,
                            MinRevision = clientMinRevision,
                            LastCompatibilityBreakingServicesRevision = clientBreakingRevision,
                            RequiredModeleId = rMid,
                        },
                        ServiceDescription = new LayerPatchDescription
                        {
                            Revision = serviceRevision,
                            MinRevision = serviceMinRevision,
                            LastCompatibilityBreakingServicesRevision = serviceBreakingRevision,
                            RequiredModeleId = rMid,
                        },
                    };
                    availablesDescriptions.Add(candidatePatch);
                }
            }

            return availablesDescriptions;
        }

        /// <summary>
        /// Used to describe a package whose data is potentially un-existant
        /// </summary>
        internal class InternalPackageDescription
        {
            /// <summary>
            /// Gets  the type of the setup package.
            /// </summary>
            internal SetupPackageType PackageType
            {
                get;
                set;
            }

            /// <summary>
            /// Gets  the file path.
            /// </summary>
            internal string FilePath
            {
                get;
                set;
            }
        }
    }
}
