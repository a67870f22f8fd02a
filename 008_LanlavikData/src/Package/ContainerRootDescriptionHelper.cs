/*
 * Converts a root container description to and from XML with DataContractSerializer, for packages
 * of one supported version. Serialization appends the description's full type name to a fixed
 * namespace prefix and uses the result as the root element's namespace. Deserialization reads that
 * namespace back and strips the prefix to get the type name. It then creates an instance to obtain
 * its known types and reads the stream as that type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Point d'entrée de la description de description d'un container racine.
    /// </summary>
    public static class ContainerRootDescriptionHelper
    {
        /// <summary>
        /// Espace de nom consacré à la collection des containers manipulés.
        /// </summary>
        private const string NamespaceDataContainer = "http://schemas.lanlavik.example/tools/Data/Container/";

        /// <summary>
        /// Noeud racine de la description du modèle de données (Noeud de description du model)
        /// </summary>
        private const string RootNodeName = "ContainerRootDescription";

        /// <summary>
        /// Attribut racine pour la description du modèle de données.
        /// </summary>
        private const string RootAttributName = "xmlns";

        /// <summary>
        /// Désérialisation d'une description de package.
        /// </summary>
        public static ContainerRootDescription DeserializeDescription(Stream streamDescriptionModel, Version packageVersion)
        {
            // The stream must be seekable, since its Length is read here and it is rewound before
            // each of the two read passes.
            if ((streamDescriptionModel == null) || (streamDescriptionModel.Length == 0))
            {
                throw new ArgumentNullException("streamDescriptionModel", "The model can be generated from a flow void or empty.");
            }

            if (!streamDescriptionModel.CanRead)
            {
                throw new ArgumentException("The model can be generated from a stream in write-only access.", "streamDescriptionModel");
            }

            if (packageVersion == null)
            {
                throw new PackageException("Version of the package could not be obtained.");
            }

            ContainerRootDescription result = null;

            // Version 3.80.1 gives 3.80 through ToString(2) and matches; any other major or minor
            // number ends in the PackageException below.
            if (String.Equals(ContainerRootHelper.V1Convergence, packageVersion.ToString(2), StringComparison.Ordinal))
            {
                streamDescriptionModel.Seek(0, SeekOrigin.Begin);

                var descriptionNamespace = String.Empty;

                streamDescriptionModel.Seek(0, SeekOrigin.Begin);

                using (var reader = XmlReader.Create(streamDescriptionModel))
                {
                    // The first pass only reads the xmlns attribute of the first
                    // ContainerRootDescription element; disposing this reader leaves the stream
                    // open, and it is rewound afterwards.
                    reader.ReadToFollowing(RootNodeName);
                    if (reader.MoveToAttribute(RootAttributName))
                    {
                        descriptionNamespace = reader.Value;
                    }
                }

                streamDescriptionModel.Seek(0, SeekOrigin.Begin);

                Type descriptorClassType = null;
                if (!String.IsNullOrEmpty(descriptionNamespace))
                {
                    // Removing the prefix leaves the type name written by SerializeDescription; a
                    // type that cannot be found, or that does not derive from
                    // ContainerRootDescription, leads to the PackageException below.
                    descriptorClassType = Type.GetType(descriptionNamespace.Replace(NamespaceDataContainer, ""));
                }

                object descriptorInstance = null;
                if (descriptorClassType != null && typeof(ContainerRootDescription).IsAssignableFrom(descriptorClassType))
                {
                    descriptorInstance = Activator.CreateInstance(descriptorClassType);
                }

                ContainerRootDescription descriptor = null;
                if (descriptorInstance != null)
                {
                    descriptor = descriptorInstance as ContainerRootDescription;
                }

                if (descriptor == null)
                {
                    throw new PackageException("The object of the provider describing could be received.");
                }

                // The instance exists to supply KnownTypes to the serializer, and these have to
                // match the ones used when writing.
                var knownTypes = descriptor.KnownTypes;
                var xmlSerializer = new DataContractSerializer(descriptorClassType, RootNodeName, descriptionNamespace, knownTypes);

                using (var reader = XmlReader.Create(streamDescriptionModel))
                {
                    // A root object of another type gives null through the as cast.
                    result = xmlSerializer.ReadObject(reader) as ContainerRootDescription;
                }
            }
            else
            {
                throw new PackageException("Version of package unknown; serialization will not make.");
            }

            return result;
        }

        public static void SerializeDescription(ContainerRootDescription containerDescription, Version packageVersion, Stream result)
        {
            if (containerDescription == null)
            {
                throw new ArgumentNullException("containerDescription", "The root description can't be void.");
            }

            if (packageVersion == null)
            {
                throw new ArgumentNullException("packageVersion", "The package version is indispencable for serialization of it.");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result", "Flow in which the serialization should be stored instantiated.");
            }

            // For any other version, nothing is written and no exception is raised.
            if (String.Equals(ContainerRootHelper.V1Convergence, packageVersion.ToString(2), StringComparison.Ordinal))
            {
                var namespaceToSet = new StringBuilder(NamespaceDataContainer);
                // The namespace records the concrete type so that DeserializeDescription can
                // create it again.
                namespaceToSet.Append(containerDescription.FullTypeName);

                var xmlSerializer = new DataContractSerializer(containerDescription.GetType(), RootNodeName, namespaceToSet.ToString(), containerDescription.KnownTypes);

                using (var writer = XmlWriter.Create(result))
                {
                    xmlSerializer.WriteObject(writer, containerDescription);
                    // Disposing the writer leaves the target stream open for the caller.
                    writer.Flush();
                }
            }
        }
    }
}
