using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Helper de serialization de <see cref="ContainerRootDescription"/>.
    /// </summary>
    public static class ContainerRootDescriptionHelper
    {
        #region Constants (Files root description's names)
        /// <summary>
        /// The namespace in which is located the base containers.
        /// </summary>
        private const String NamespaceDataContainer = "http://schemas.lanlavik.fr/tools/Data/Container/";

        /// <summary>
        /// The root node's name of a container.
        /// </summary>
        private const String RootNodeName = "ContainerRootDescription";

        /// <summary>
        /// The XML namespace attribute of the root node carries the namespace prefix followed by
        /// the full type name.
        /// </summary>
        private const String RootAttributName = "xmlns";
        #endregion

        #region DO
        /// <summary>
        /// Generate the description of a package from the provider serialized.
        /// </summary>
        /// <param name="streamDescriptionModel">Contient le modele des donnees serialisees.</param>
        /// <param name="packageVersion">Version de la serialization du descriptif du package.</param>
        /// <returns>L'information de libelle pour chaque dossier de donnees.</returns>
        public static ContainerRootDescription DeserializeDescription(Stream streamDescriptionModel, Version packageVersion)
        {
            // Length is read before CanRead, so a non-seekable stream throws NotSupportedException
            // here.
            if ((streamDescriptionModel == null) || (streamDescriptionModel.Length == 0))
                throw new ArgumentNullException("streamDescriptionModel", "The model can be generated from a flow void or empty.");
            if (streamDescriptionModel.CanRead == false)
                throw new ArgumentException("The model can be generated from a stream in write-only access.", "streamDescriptionModel");
            if (packageVersion == null)
                throw new PackageException("Version of the package could not be obtained.");

            ContainerRootDescription description = null;

            // Only the "3.80" format, compared on major.minor, is accepted; any other version
            // throws.
            if (String.Equals(ContainerRootHelper.V1Convergence, packageVersion.ToString(2), StringComparison.Ordinal) == true)
            {
                streamDescriptionModel.Seek(0, SeekOrigin.Begin);
            
                string rootAttribut = string.Empty;

                streamDescriptionModel.Seek(0, SeekOrigin.Begin);
                // First pass only reads the root xmlns to learn the concrete type; the stream is
                // rewound before the real read.
                using (XmlReader xmlr = XmlReader.Create(streamDescriptionModel))
                {
                    xmlr.ReadToFollowing(RootNodeName);
                    if (xmlr.MoveToAttribute(RootAttributName))
                        rootAttribut = xmlr.Value;
                }
            
                streamDescriptionModel.Seek(0, SeekOrigin.Begin);
                Type type = null;
                // Stripping the namespace prefix leaves the assembly-qualified name written from
                // FullTypeName.
                if (String.IsNullOrEmpty(rootAttribut) == false)
                    type = Type.GetType(rootAttribut.Replace(NamespaceDataContainer, ""));

                object o = null;
                // Only types deriving from ContainerRootDescription are instantiated; anything
                // else ends in the exception below.
                if ((type != null) && (typeof(ContainerRootDescription).IsAssignableFrom(type) == true))
                    o = Activator.CreateInstance(type);

                ContainerRootDescription cntdesc = null;
                if (o != null)
                    cntdesc = o as ContainerRootDescription;
                 
                if (cntdesc == null)
                    throw new PackageException("The object of the provider describing could be received.");

                // The instance exists only to ask for its known types, which can depend on the
                // subclass override.
                Collection<Type> knowns = cntdesc.KnownTypes;

                // Root name and namespace must match exactly what SerializeDescription wrote, or
                // ReadObject fails.
                DataContractSerializer dcs = new DataContractSerializer(type, RootNodeName, rootAttribut, knowns);
                using (XmlReader xmlr = XmlReader.Create(streamDescriptionModel))
                    description = dcs.ReadObject(xmlr) as ContainerRootDescription;
            }
            else
                throw new PackageException("Version of package unknown; serialization will not make.");
        
            return description;
        }

        /// <summary>
        /// Serialize the description type requested.
        /// </summary>
        /// <param name="containerDescription">Provider describing definition to serialize.</param>
        /// <param name="packageVersion">Version of the serialization of the package description.</param>
        /// <param name="result">Flow in which the serialization should be stored.</param>
        public static void SerializeDescription(ContainerRootDescription containerDescription, Version packageVersion, Stream result)
        {
            if (containerDescription == null)
                throw new ArgumentNullException("containerDescription", "The root description can't be void.");
            if (packageVersion == null)
                throw new ArgumentNullException("packageVersion", "The package version is indispencable for serialization of it.");
            if (result == null)
                throw new ArgumentNullException("result", "Flow in which the serialization should be stored instantiated.");

            // Any other version writes nothing and does not throw, unlike the read side.
            if (String.Equals(ContainerRootHelper.V1Convergence, packageVersion.ToString(2), StringComparison.Ordinal) == true)
            {
                // The namespace embeds the concrete type name so DeserializeDescription can
                // recover the type before deserializing.
                StringBuilder attribute = new StringBuilder(NamespaceDataContainer);
                attribute.Append(containerDescription.FullTypeName);

                // The same known types as the read side are passed on write.
                DataContractSerializer serializer = new DataContractSerializer(
                    containerDescription.GetType(), RootNodeName, attribute.ToString(), containerDescription.KnownTypes);

                // Disposing the writer on exit may also close the caller's stream, depending on
                // XmlWriter settings.
                using (XmlWriter serializationWriter = XmlWriter.Create(result))
                {
                    serializer.WriteObject(serializationWriter, containerDescription);
                    serializationWriter.Flush();
                }
            }
        }
        #endregion
    }
}
