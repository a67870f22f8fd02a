#region Directives
using System;
using System.IO;
using Lanlavik;
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Define an helper acting as a serializer of package container root.
    /// </summary>
    public abstract class ContainerRootSerializerBase : DisposableBase
    {
        ContainerRoot _containerRoot;

        Version _packageVersion;

        bool _wasModified;

        #region Constructors
        /// <summary>
        /// The default constructor of the helper of packet.
        /// </summary>
        public ContainerRootSerializerBase()
        {
            _containerRoot = null;
            _packageVersion = null;
            _wasModified = false;
        }

        /// <summary>
        /// The default constructor of the helper of packet.
        /// </summary>
        /// <param name="streamPackage">A <see cref="Stream"/> accessible in writing.</param>
        public ContainerRootSerializerBase(Stream streamPackage)
            :this()
        {
            // The Stream overloads start here; the path constructor does its own opening and does
            // not use this one.
            if (streamPackage == null)
            {
                throw new ArgumentNullException("streamPackage", "The stream can not be void.");
            }

            FileMode fileMode = FileMode.Open;
            FileAccess fileAccess = FileAccess.Read;

            // An empty stream is treated as a new package to write; any other stream is opened for
            // reading only.
            if (streamPackage.Length == 0)
            {
                fileMode = FileMode.Create;
                fileAccess = FileAccess.ReadWrite;
            }

            // Calls the derived override before the derived constructor body runs.
            LoadPackage(streamPackage, fileMode, fileAccess);
        }
        #endregion
        #region Attributes
        /// <summary>
        /// The <see cref="ContainerRoot"/> associé au container créé par le provider. Only one root by packet.
        /// </summary>
        public ContainerRoot ContainerRoot
        {
            get
            {
                return _containerRoot;
            }
            // Set by ContainerRoot.Serializer and cleared by Close; only one root at a time.
            internal set
            {
                _containerRoot = value;
            }
        }

        /// <summary>
        /// The version of the package, if it had been created or opened.
        /// </summary>
        internal Version PackageVersion
        {
            get
            {
                return _packageVersion;
            }
            // A null version marks a stream that holds no usable package.
            set
            {
                _packageVersion = value;
            }
        }

        /// <summary>
        /// If the package is updated, if the content of serializer was modified.
        /// </summary>
        public bool WasModified
        {
            get
            {
                return _wasModified;
            }

            // Only derived serializers set this; when it is true, Close writes the package out
            // again.
            protected set
            {
                _wasModified = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the version of the package given.
        /// </summary>
        /// <param name="streamPackage">The flow containing the package.</param>
        /// <returns>The version has encoded.</returns>
        protected abstract Version GetVersion(Stream streamPackage);

        /// <summary>
        /// Saves the version in the given stream.
        /// </summary>
        /// <param name="version">The version to save.</param>
        /// <param name="streamPackage">The stream containing the package.</param>
        protected abstract void SaveVersion(Version version, Stream streamPackage);

        /// <summary>
        /// Load the file and update the version.
        /// </summary>
        /// <param name="streamPackage">The stream containing the package.</param>
        /// <param name="fileMode">The mode in which the package is opened.</param>
        /// <param name="fileAccess">The access to the package.</param>
        protected abstract void LoadPackage(Stream streamPackage, FileMode fileMode, FileAccess fileAccess);

        internal abstract void LoadDataElement(Element element, Stream data);

        internal abstract void SaveDataElement(Element element, Stream data);

        /// <summary>
        /// Closes the serializer cleanly.
        /// </summary>
        protected abstract void Close();
        #endregion
    }
}
