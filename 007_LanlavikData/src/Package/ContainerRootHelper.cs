using System;
using System.IO;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Helper permettant de traiter les packages.
    /// </summary>
    public static class ContainerRootHelper
    {
        #region ATTRIBUTS
        /// <summary>
        /// The current version to perform the version of packages
        /// </summary>
        public static Version CurrentVersion
        { get { return new Version(V1Convergence); } }
        #endregion

        #region INTERNALS
        /// <summary>
        /// Obtient le serialisateur du package courant.
        /// </summary>
        /// <param name="path">Estimated path of the package.</param>
        /// <returns>Un serialisateur du package.</returns>
        internal static ContainerRootSerializerBase GetSerializer(string path)
        {
            if (string.IsNullOrEmpty(path) == true)
                throw new ArgumentNullException("path", "The file's name can not be void.");

            // Returns null instead of throwing when the version cannot be read; the stream
            // overload throws instead.
            ContainerRootSerializerBase serializer = new ContainerRootSerializer(path);
            if (serializer.PackageVersion == null)
                return null;

            return serializer;
        }

        /// <summary>
        /// Obtient le serialisateur du package courant.
        /// </summary>
        /// <param name="streamPackage">Obtient le flux du package contenant les donnees a serialiser.</param>
        /// <returns>Un serialisateur du package.</returns>
        private static ContainerRootSerializerBase GetSerializer(Stream streamPackage)
        {
            if ((streamPackage == null) || (streamPackage.Length == 0))
                throw new ArgumentNullException("streamPackage", "The model can be generated from a flow void or empty.");
            if (streamPackage.CanRead == false)
                throw new ArgumentException("The model can be generated from a flow could be read.", "streamPackage");

            ContainerRootSerializer serializer = new ContainerRootSerializer(streamPackage);
            if (serializer.PackageVersion == null)
                throw new PackageException("Version of the package could not be obtained.");

            return serializer;
        }
        #endregion

        #region LOADERS
        /// <summary>
        /// Charge un container d'une serialization des donnees dans un fichier.
        /// </summary>
        /// <param name="path">Le nom de fichier du container de donnees.</param>
        /// <returns>Les donnees du container dans une instance singuliere map en memoire.</returns>
        public static ContainerRoot LoadContainerRoot(string path)
        {
            if (string.IsNullOrEmpty(path) == true)
                throw new ArgumentNullException("path", "The package name's file can't be void.");
            // Existence is checked before building a serializer, but the file can still vanish
            // before it is opened.
            if (File.Exists(path) == false)
                throw new ArgumentException("The package's file don't exist.", "path");

            ContainerRootSerializerBase serializer = GetSerializer(path);
            if (serializer == null)
                throw new PackageException("Serializer of the package could not be obtained.");

            return LoadContainerRoot(serializer);
        }

        /// <summary>
        /// Charge un container d'une serialization des donnees dans un flux.
        /// </summary>
        /// <param name="streamPackage">Obtient le flux du package contenant les donnees a serialiser.</param>
        /// <returns>Les donnees du container dans une instance singuliere map en memoire.</returns>
        public static ContainerRoot LoadContainerRoot(Stream streamPackage)
        {
            if ((streamPackage == null) || (streamPackage.Length == 0))
                throw new ArgumentNullException("streamPackage", "The model can be generated from a flow void or empty.");
            if (streamPackage.CanRead == false)
                throw new ArgumentException("The model can be generated from a flow could be read.", "streamPackage");

            ContainerRootSerializerBase serializer = GetSerializer(streamPackage);
            if (serializer == null)
                throw new PackageException("Serializer of the package could not be obtained.");

            return LoadContainerRoot(serializer);
        }

        /// <summary>
        /// Charge un container d'une serialization des donnees depuis un flux de donnees des donnees.
        /// </summary>
        /// <param name="serializer">Le serialisateur capable de gerer ce package.</param>
        /// <returns>Les donnees du container dans une instance singuliere map en memoire.</returns>
        internal static ContainerRoot LoadContainerRoot(ContainerRootSerializerBase serializer)
        { return LoadContainerRoot(serializer, null); }

        /// <summary>
        /// Charge un container d'une serialization des donnees depuis un flux de donnees des donnees.
        /// </summary>
        /// <param name="serializer">Le serialisateur capable de gerer ce package.</param>
        /// <param name="rootDescription">Optionnel : Description du package si elle a deja ete obtenue via le serialisateur.</param>
        /// <returns>Les donnees du container dans une instance singuliere map en memoire.</returns>
        internal static ContainerRoot LoadContainerRoot(ContainerRootSerializerBase serializer, ContainerRootDescription rootDescription)
        {
            if (serializer == null)
                throw new ArgumentNullException("serializer", "The model can't be generated without a serializer.");
        
            // A description already read by the caller is reused to avoid reading it twice from
            // the package.
            ContainerRootDescription containerRootDescription = rootDescription;
            if (containerRootDescription == null)
                containerRootDescription = LoadDescriptionFromPackage(serializer);

            if (containerRootDescription == null)
                throw new PackageException("Description of the package could not be de-serialized.");

            // The serializer is attached before loading the tree so children can reach it through
            // GetSerializer.
            ContainerRoot containerRoot = new ContainerRoot(serializer.PackageVersion, containerRootDescription);
            containerRoot.Serializer = serializer;

            LoadContainer(containerRoot);

            return containerRoot;
        }

        /// <summary>
        /// Charge un container enfant puis le container lui-meme.
        /// </summary>
        /// <param name="containerParent">Le container parent à traiter.</param>
        private static void LoadContainer(Container containerParent)
        {
            if (containerParent == null)
                throw new ArgumentNullException("containerParent", "The container can not be de-serialized if it is null.");

            // Recurses depth-first, rebuilding nested containers before moving to the next
            // sibling; descriptions that are neither type are skipped silently.
            foreach (ElementBaseDescription elementDescription in containerParent.ContainerDescription.Descriptions)
            {
                ContainerDescription containerDescription = elementDescription as ContainerDescription;
                if (containerDescription != null)
                {
                    Container container = new Container();
                    container.ContainerDescription = containerDescription;
                    containerParent.Add(container);

                    LoadContainer(container);
                }
                else
                {
                    ElementDescription description = elementDescription as ElementDescription;
                    if (description != null)
                    {
                        // Every element needs IdData, which is how its data is found in the
                        // package.
                        if (String.IsNullOrEmpty(description.IdData) == true)
                            throw new PackageException("The element's description would not defined an ID was null.");

                        // False because the description already appears in the parent's list being
                        // iterated; adding it would modify the collection during enumeration.
                        Container.CreateElement(description, containerParent, false);
                    }
                }
            }
        }
        #endregion

        #region DESCRIPTION ALONE
        /// <summary>
        /// Load the description of the package from package path on parameter.
        /// </summary>
        /// <param name="path">Estimated path of the package.</param>
        /// <returns>The description of package load.</returns>
        public static ContainerRootDescription LoadDescriptionFromPackage(string path)
        {
            if (String.IsNullOrEmpty(path) == true)
                throw new ArgumentNullException("path", "The package path cannot be empty.");
            if (File.Exists(path) == false)
                throw new FileNotFoundException("The package file does not exist.", path);

            ContainerRootDescription containerRootDescription = null;

            // The serializer is disposed here, so the returned description must not rely on it.
            using (ContainerRootSerializerBase serializer = GetSerializer(path))
            {
                if (serializer == null)
                    return null;

                containerRootDescription = LoadDescriptionFromPackage(serializer);
            }

            return containerRootDescription;
        }

        /// <summary>
        /// Load the description of the package from package in a stream.
        /// </summary>
        /// <param name="streamPackage">Obtient le flux du package contenant les donnees a serialiser.</param>
        /// <returns>The description of package load.</returns>
        public static ContainerRootDescription LoadDescriptionFromPackage(Stream streamPackage)
        {
            if ((streamPackage == null) || (streamPackage.Length == 0))
                throw new ArgumentNullException("streamPackage", "The model can be generated from a flow void or empty.");
            if (streamPackage.CanRead == false)
                throw new ArgumentException("The model can be generated from a stream in write-only access.", "streamPackage");

            ContainerRootDescription containerRootDescription = null;

            using (ContainerRootSerializerBase serializer = GetSerializer(streamPackage))
            {
                if (serializer == null)
                    return null;

                containerRootDescription = LoadDescriptionFromPackage(serializer);
            }

            return containerRootDescription;
        }

        /// <summary>
        /// Load the description of the package with sub-stream from serializer.
        /// </summary>
        /// <param name="serializer">Serializer to analize.</param>
        /// <returns>The description of package load.</returns>
        internal static ContainerRootDescription LoadDescriptionFromPackage(ContainerRootSerializerBase serializer)
        {
            if (serializer == null)
                throw new PackageException("Serializer of the package can't be void.");

            ContainerRootDescription containerRootDescription = null;
            using (MemoryStream streamDescription = new MemoryStream())
            {
                // Elément sans container, utilisé uniquement pour charger la description.
                Element element = new Element();
                // A detached element whose IdData names the description entry, so the ordinary
                // data-loading path can fetch it.
                element.ElementDescription = new ElementDescription();
                element.ElementDescription.IdData = DescriptionId;
                serializer.LoadDataElement(element, streamDescription);

                // An empty result means the package has no description entry and is treated as an
                // error, not as null.
                if (streamDescription.Length > 0)
                {
                    // Rewound because LoadDataElement leaves the position at the end of what it
                    // wrote.
                    streamDescription.Seek(0, SeekOrigin.Begin);
                    containerRootDescription = ContainerRootDescriptionHelper.DeserializeDescription(streamDescription, serializer.PackageVersion);
                }
                else
                    throw new PackageException("Description of the package could not be obtained.");
            }

            return containerRootDescription;
        }
        #endregion

        #region CONSTANTES
        /// <summary>
        /// The version of description 'CONVERGENCE'.
        /// </summary>
        internal static readonly string V1Convergence = "3.80";
        #endregion

        #region Constants (Files root description's names)
        /// <summary>
        /// Le nom du fichier de description du package à l'intérieur des données.
        /// </summary>
        internal static readonly string DescriptionId = "DescriptionModel";

        /// <summary>
        /// Le nom du fichier de description de l'information no Lanlavik du package à l'intérieur des données.
        /// </summary>
        internal static readonly string SlFileId = "SLModel";
        #endregion
   }
}
