/*
 * Opens package files or streams through a serializer and rebuilds their content as a container
 * tree. Loading first gets a serializer, which must report a package version. It then reads the
 * element stored under DescriptionId and deserializes it as the root description.
 * LoadContainerRoot builds a ContainerRoot from that description, attaches the serializer and
 * walks the description recursively, creating a Container for each sub-description and an element
 * for each element description. The path-based description loaders dispose their serializer, while
 * a loaded root keeps a reference to its own.
 */
using System;
using System.IO;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Point d'entrée pour la manipulation des containers.
    /// </summary>
    public static class ContainerRootHelper
    {
        /// <summary>
        /// Version des paquetages Convergence V1.
        /// </summary>
        internal static readonly string V1Convergence = "3.80";

        /// <summary>
        /// Nom du fichier contenant la description du module.
        /// </summary>
        internal static readonly string DescriptionId = "DescriptionModel";

        /// <summary>
        /// Nom du fichier contenant le fichier SL
        /// </summary>
        internal static readonly string SlFileId = "SLModel";

        /// <summary>
        /// Version des paquetages générés.
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                // A new Version object is built on each read from the single supported version
                // string.
                return new Version(V1Convergence);
            }
        }      

        /// <summary>
        /// Renvoyer le serializer associé au bluepack dont le chemin est fourni.
        /// </summary>
        /// <param name="path">Chemin du bluepack.</param>
        /// <returns>Serializer du bluepack.</returns>
        internal static ContainerRootSerializerBase GetSerializer(string path)
        {
            // A null or empty path throws, while a package whose version cannot be read gives null
            // rather than an exception, so callers must check the result.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path", "The file's name can not be void.");
            }

            ContainerRootSerializerBase serializer = new ContainerRootSerializer(path);

            if (serializer.PackageVersion == null)
            {
                return null;
            }
            
            return serializer;
        }

        /// <summary>
        /// The stream overload throws where the path overload returns null, so a stream without a
        /// readable version never yields a null serializer.
        /// </summary>
        private static ContainerRootSerializerBase GetSerializer(Stream streamPackage)
        {
            // Reading Length requires a seekable stream; a non-seekable one throws
            // NotSupportedException here.
            if ((streamPackage == null) || (streamPackage.Length == 0)) 
            {
                throw new ArgumentNullException("streamPackage", "The model can be generated from a flow void or empty.");
            }

            if (!streamPackage.CanRead)
            {
                throw new ArgumentException("The model can be generated from a flow could be read.", "streamPackage");
            }

            ContainerRootSerializerBase serializer = new ContainerRootSerializer(streamPackage);

            if (serializer.PackageVersion == null)
            {
                throw new PackageException("Version of the package could not be obtained.");
            }

            return serializer;
        }

        /// <summary>
        /// Chargement d'un container racine depuis un package.
        /// </summary>
        public static ContainerRoot LoadContainerRoot(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path", "The package name's file can't be void.");
            }
             
            if(!File.Exists(path))
            {
                throw new ArgumentException("The package's file don't exist.", "path");
            }

            // A null serializer, meaning the version could not be read, is turned into a
            // PackageException below.
            ContainerRootSerializerBase serializer = GetSerializer(path);

            if (serializer == null)
            {
                throw new PackageException("Serializer of the package could not be obtained.");
            }

            // The serializer is not disposed here; the returned root keeps it as its Serializer.
            return LoadContainerRoot(serializer);
        }

        /// <summary>
        /// Chargement d'un package depuis un stream.
        /// </summary>
        public static ContainerRoot LoadContainerRoot(Stream streamPackage)
        {
            if ((streamPackage == null) || (streamPackage.Length == 0)) 
            {
                throw new ArgumentNullException("streamPackage", "The model can be generated from a flow void or empty.");
            }

            if (!streamPackage.CanRead)
            {
                throw new ArgumentException("The model can be generated from a flow could be read.", "streamPackage");
            }

            ContainerRootSerializerBase serializer = GetSerializer(streamPackage);

            if (serializer == null)
            {
                throw new PackageException("Serializer of the package could not be obtained.");
            }

            return LoadContainerRoot(serializer);
        }

        /// <summary>
        /// Chargement du container à partir du serializer passé en paramètre.
        /// </summary>
        internal static ContainerRoot LoadContainerRoot( ContainerRootSerializerBase serializer )
        {
            return LoadContainerRoot( serializer, null );
        }

        /// <summary>
        /// When rootDescription is null, the description is read from the package itself; a given
        /// description replaces the stored one entirely.
        /// </summary>
        internal static ContainerRoot LoadContainerRoot(ContainerRootSerializerBase serializer, ContainerRootDescription rootDescription)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer", "The model can't be generated without a serializer.");
            }

            var rootDescriptionModel = rootDescription;
            if (rootDescriptionModel == null)
            {
                rootDescriptionModel = LoadDescriptionFromPackage(serializer);
            }
            if (rootDescriptionModel == null)
            {
                throw new PackageException("Description of the package could not be de-serialized.");
            }

            // The root takes its version from the serializer.
            var root = new ContainerRoot(serializer.PackageVersion, rootDescriptionModel);
            root.Serializer = serializer;

            // Builds the tree beneath the root recursively from the description.
            LoadContainer(root);

            return root;
        }

        /// <summary>
        /// Walks Descriptions in order: a ContainerDescription becomes a child Container that is
        /// filled recursively, an ElementDescription becomes an element of the current container,
        /// and any other description type is ignored.
        /// </summary>
        private static void LoadContainer(Container containerParent)
        {
            if (containerParent == null)
            {
                throw new ArgumentNullException("containerParent", "The container can not be de-serialized if it is null.");
            }

            foreach (ElementBaseDescription description in containerParent.ContainerDescription.Descriptions)
            {
                ContainerDescription containerDescription = description as ContainerDescription;

                if (containerDescription != null)
                {
                    var container = new Container();
                    container.ContainerDescription = containerDescription;
                    containerParent.Add(container);

                    LoadContainer(container);
                }
                else
                {
                    var elementDescription = description as ElementDescription;

                    if (elementDescription != null)
                    {
                        // IdData is the key under which element data is looked up, so an element
                        // description without one stops loading.
                        if (String.IsNullOrEmpty(elementDescription.IdData))
                        {
                            throw new PackageException("The element's description would not defined an ID was null.");
                        }

                        Element element = Container.CreateElement(elementDescription, containerParent, false);
                    }
                }
            }
        }

        /// <summary>
        /// Chargement de la description du container depuis un package.
        /// </summary>
        public static ContainerRootDescription LoadDescriptionFromPackage(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path", "The package path cannot be empty.");
            }

            // Unlike LoadContainerRoot(path), which throws ArgumentException, a missing file
            // throws FileNotFoundException here.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The package file does not exist.", path);
            }

            ContainerRootDescription result = null;

            // The serializer is disposed as soon as the description has been read.
            using (var serializer = GetSerializer(path))
            {
                if (serializer == null)
                {
                    // An unreadable version gives null instead of an exception, and GetDescription
                    // in the setup helper passes that null on.
                    return null;
                }

                result = LoadDescriptionFromPackage(serializer);
            }

            return result;
        }

        /// <summary>
        /// Chargement de la description du container depuis un stream.
        /// </summary>
        public static ContainerRootDescription LoadDescriptionFromPackage(Stream streamPackage)
        {
            if ((streamPackage == null) || (streamPackage.Length == 0)) 
            {
                throw new ArgumentNullException("streamPackage", "The model can be generated from a flow void or empty.");
            }

            if (!streamPackage.CanRead)
            {
                throw new ArgumentException("The model can be generated from a stream in write-only access.", "streamPackage");
            }

            ContainerRootDescription result = null;

            // The serializer built on the stream is disposed once the description has been read.
            using (var serializer = GetSerializer(streamPackage))
            {
                if (serializer == null)
                {
                    return null;
                }

                result = LoadDescriptionFromPackage(serializer);
            }

            return result;
        }

        internal static ContainerRootDescription LoadDescriptionFromPackage(ContainerRootSerializerBase serializer)
        {
            if (serializer == null)
            {
                throw new PackageException("Serializer of the package can't be void.");
            }

            ContainerRootDescription result = null;

            using (var flowDescriptionModel = new MemoryStream())
            {
                // A transient element whose IdData is DescriptionId asks the serializer for the
                // stored description data.
                var element = new Element
                {
                    ElementDescription = new ElementDescription { IdData = ContainerRootHelper.DescriptionId }
                };

                // The data is copied into the memory stream, which is rewound below before
                // deserialization.
                serializer.LoadDataElement(element, flowDescriptionModel);
                
                if (flowDescriptionModel.Length > 0)
                {
                    flowDescriptionModel.Seek(0, SeekOrigin.Begin);
                    result = ContainerRootDescriptionHelper.DeserializeDescription(flowDescriptionModel, serializer.PackageVersion);
                }
                else
                {
                    // An empty description entry makes the package unreadable and throws here.
                    throw new PackageException("Description of the package could not be obtained.");
                }
            }

            return result;
        }
    }
}
