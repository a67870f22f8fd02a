using System;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// The root of container.
    /// </summary>
    public class ContainerRoot : Container, IDisposable
    {
        /// <summary>
        /// The root is the only container that holds a serializer; elements reach it through their
        /// parent chain and GetSerializer.
        /// </summary>
        ContainerRootSerializerBase _serializer;
        readonly Version _version;
        bool _disposed;
        #region Constructors
        /// <summary>
        /// Default constructor of the container root.
        /// </summary>
        /// <param name="version">The version of the package.</param>
        /// <param name="containerDescription">The description of the root, or null for a new one.</param>
        public ContainerRoot(Version version, ContainerRootDescription containerDescription)
        {
            _disposed = false;

            if(version == null)
            {
                throw new ArgumentNullException("version", "The version is necessary for describe a package.");
            }

            _version = version;

            if(containerDescription != null)
            {
                Description = containerDescription;
            }
            else
            {
                Description = new ContainerRootDescription();
            }

            _serializer = null;
        }
        #endregion
        #region Attributes
        /// <summary>
        /// The serializer <see cref="ContainerRootSerializerBase"/> containing all the elements of the present container.
        /// </summary>
        public ContainerRootSerializerBase Serializer
        {
            get
            {
                return _serializer;
            }

            internal set
            {
                // Clears the back reference of the serializer being replaced, so it does not keep
                // pointing at this root.
                if (_serializer != null)
                {
                    _serializer.ContainerRoot = null;
                }

                _serializer = value;
                if (_serializer != null)
                {
                    // Keeps the back reference in step; the serializer reads ContainerRoot.Content
                    // and its description when it closes.
                    _serializer.ContainerRoot = this;
                }
            }
        }

        /// <summary>
        /// The version of the current container.
        /// </summary>
        public Version Version
        {
            get
            {
                return _version;
            }
        }
        #endregion // Attributes
        #region InternalMethods
        /// <summary>
        /// Gets the helper of packet.
        /// </summary>
        /// <returns>The serializer of the root.</returns>
        internal override ContainerRootSerializerBase GetSerializer()
        {
            return _serializer;
        }
        #endregion
        #region Methods : IDisposable Members

        /// <summary>
        /// Performs a dispose of the container root.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing).
            Dispose(true);
            // Disposing the serializer closes it, and that is the step that writes the package
            // when it was modified.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs a dispose of the container root (of managed and unmanaged resources).
        /// </summary>
        /// <param name="disposing">True if the managed resources should be released, else false.</param>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    DisposeManagedResources();
                }

                // Dispose unmanaged resources
                DisposeUnmanagedResources();
            }
            // Set unconditionally, so repeated calls do nothing further.
            _disposed = true;
        }

        /// <summary>
        /// Performs a dispose of the managed resources.
        /// </summary>
        protected void DisposeManagedResources()
        {
            if (_serializer != null)
            {
                _serializer.Dispose();
            }

            _serializer = null;
        }

        /// <summary>
        /// Performs a dispose of the unmanaged resources.
        /// </summary>
        protected void DisposeUnmanagedResources()
        {
            // Nothing
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the container root.
        /// </summary>
        ~ContainerRoot()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing).
            Dispose(false);
        }
        #endregion
    }
}
