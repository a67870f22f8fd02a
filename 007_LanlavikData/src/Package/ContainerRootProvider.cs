#region Directives
using System;
using Lanlavik.Data.Backup;
using System.Globalization; 
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Provider allowing to provide a root for serialization.
    /// </summary>
    [BackupRegister("E423AF7C-FC2D-11d2-B126-00805FC73204")]
    public sealed class ContainerRootProvider : ContainerProviderBase
    {
        #region Private
        /// <summary>
        /// Each root created by this provider gets this serializer; it must be set before
        /// generation starts.
        /// </summary>
        ContainerRootSerializer _serializer;
        #endregion // Private
        #region Attributes
        /// <summary>
        /// The helper of packet.
        /// </summary>
        internal ContainerRootSerializer Serializer
        {
            get
            {
                return _serializer;
            }

            set
            {
                _serializer = value;
            }
        }
        #endregion // Attributes
        #region OverridenMethods : ProviderBase Members
        /// <summary>
        /// Creates and returns the container root.
        /// </summary>
        /// <param name="containerDescription">The description of the provider container.</param>
        /// <returns>The container root.</returns>
        protected override Container CreateContainer(ContainerDescription containerDescription)
        {
            // A description of any other type casts to null, and the root then starts with a new
            // empty description.
            ContainerRoot containerRootGenerated = new ContainerRoot(new Version(ContainerRootHelper.V1Convergence), containerDescription as ContainerRootDescription);
            if (containerRootGenerated == null)
            {
                throw new PackageException(string.Format(CultureInfo.InvariantCulture, "The root-container, linked to provider {0}, was not created.", containerDescription.IdProvider.ToString()));
            }

            // The setter also sets the serializer's ContainerRoot back to this new root.
            containerRootGenerated.Serializer = Serializer;

            return containerRootGenerated;
        }

        /// <summary>
        /// Generates no element, the root only holds the serializer.
        /// </summary>
        /// <param name="containerGenerated">The container generated.</param>
        protected override void CreateElementOfContainer(Container containerGenerated)
        {
            // Nothing
        }

        /// <summary>
        /// Restores no element, the root only holds the serializer.
        /// </summary>
        /// <param name="containerParent">The parent container.</param>
        protected override void RestoreElementOfContainer(Container containerParent)
        {
            // Nothing
        }
        #endregion
    }
}
