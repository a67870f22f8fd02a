#region Directives
using System;
using System.Globalization;
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
	/// Base of the providers which generate and restore the containers of a package.
	/// </summary>
    [Lanlavik.Data.Backup.BackupRegister("F3130CDB-AA52-4C3A-AB32-85FFC23AF9C1")]
	public abstract class ContainerProviderBase
	{
        /// <summary>
        /// Stays null until the manager assigns itself; while null, only GetPrivateProvider can
        /// supply sub-providers and ProviderContext returns null.
        /// </summary>
        ContainerProviderManager _providerManager;

        /// <summary>
        /// Default constructor of the provider.
        /// </summary>
        public ContainerProviderBase()
        {
            _providerManager = null;
        }

        /// <summary>
        /// Generates a container by the provider attached.
        /// </summary>
        /// <param name="containerDescription">The <see cref="ContainerDescription"/> to build the new container.</param>
        /// <returns>The new <see cref="Container"/>.</returns>
        protected abstract Container CreateContainer(ContainerDescription containerDescription);

        /// <summary>
        /// Generates the content of container by the provider's attachment.
        /// </summary>
        /// <param name="containerGenerated">The <see cref="Container"/> to generate.</param>
        protected abstract void CreateElementOfContainer(Container containerGenerated);

        /// <summary>
        /// Restores the contents of a container. 
        /// </summary>
        /// <param name="containerParent">The container whose content must be serialized.</param>
        protected abstract void RestoreElementOfContainer(Container containerParent);

        /// <summary>
        /// Defines the manager associated with the provider.
        /// </summary>
        internal ContainerProviderManager ProviderManager
        {
            set 
            { 
                _providerManager = value; 
            }
        }

        /// <summary>
        /// Returns the specific data provider. 
        /// </summary>
        /// <value>The context of the associated manager, or null if there is no manager.</value>
        public object ProviderContext
        {
            // Forwards the manager's context, so every provider that shares a manager sees the
            // same context object.
            get
            {
                if (_providerManager != null)
                {
                    return _providerManager.ProviderContext;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the provider required.
        /// </summary>
        /// <param name="idProvider">The identifier of the provider.</param>
        /// <returns>The provider.</returns>
        protected ContainerProviderBase GetProvider(Guid? idProvider)
        {
            // A provider's own private providers take precedence over the ones registered with the
            // manager.
            ContainerProviderBase provider = GetPrivateProvider(idProvider);
            if (provider == null && _providerManager != null)
            {
                provider = _providerManager.GetProvider(idProvider);
            }

            if (provider != null)
            {
                // Hands the same manager down to the provider found, so its own nested lookups and
                // ProviderContext reach the same registry and context.
                provider.ProviderManager = _providerManager;
            }

            return provider;
        }

        /// <summary>
        /// Generates a container corresponding to a given container description.
        /// </summary>
        internal Container GenerateContainer(ContainerDescription containerDescription, Container containerParent)
        {
            if (containerDescription == null)
            {
                throw new ArgumentNullException("containerDescription", "A container can't be created if her description isn't given.");
            }

            // Sub-descriptions are completed before the container is created, because
            // GenerateSubContainers walks the description's ContainerDescriptions afterwards.
            PrepareGenerateContainer(containerDescription);
            
            Container containerCreated = CreateContainer(containerDescription);
            if (containerParent != null)
            {
                containerParent.Add(containerCreated);
            }

            if (containerCreated == null)
            {
                throw new PackageException(string.Format(CultureInfo.InvariantCulture, "The sub-container, linked to provider {0}, was not created.", containerDescription.IdProvider.ToString()));
            }

            // Runs only after the container is attached to its parent, so content creation can
            // reach the root serializer through the parent chain.
            GenerateContent(containerCreated);
            
            return containerCreated;
        }

        /// <summary>
        /// Oriente the <see cref="ContainerDescription"/> and get the child provider for to generate the sub-container. 
        /// </summary>
        void PrepareGenerateContainer(ContainerDescription containerDescription)
        {
            CompleteSubDescriptions(containerDescription);
        }

        /// <summary>
        /// Generates a container coresponding at the given container, provided by the attached container provider.
        /// </summary>
        void GenerateContent(Container container)
        {
            // The container's own elements are created before its sub-containers, so child
            // containers always come after the parent's elements.
            CreateElementOfContainer(container);

            GenerateSubContainers(container);
        }

        /// <summary>
        /// Restores a container corresponding to a given container.
        /// </summary>
        internal void RestoreContainer(Container container)   
        {
            if (container == null)
            {
                throw new ArgumentNullException("container", "Restoring a container can not be held without providing a container.");
            } 

            // Restores in the same order as generation: the container's own elements, then its
            // nested containers.
            RestoreElementOfContainer(container);
            RestoreSubContainers(container);
        }

        /// <summary>
        /// Override to supply providers that are resolved before the manager's; the base supplies
        /// none.
        /// </summary>
        protected virtual ContainerProviderBase GetPrivateProvider(Guid? idProvider)
        {
            return null;
        }

        /// <summary>
        /// Completes the sub-description of container with the main description.
        /// </summary>
        /// <remarks>
        /// Expects to received a container description certified by the provider. 
        /// </remarks>
        protected virtual void CompleteSubDescriptions(ContainerDescription containerDescription)
        {
            // Method which may be overloaded for to complete the sub-container description.
        }

        /// <summary>
        /// Generates all the sub-container present on the container.
        /// </summary>
        protected void GenerateSubContainers(Container containerParent)
        {
            foreach (ContainerDescription subContainerDescription in containerParent.ContainerDescription.ContainerDescriptions)
            {
                // A sub-description whose provider cannot be resolved is skipped without error,
                // and no sub-container is created for it.
                ContainerProviderBase subProvider = GetProvider(subContainerDescription.IdProvider);

                if (subProvider != null)
                {
                    if (subProvider.GenerateContainer(subContainerDescription, containerParent) == null)
                    {
                        throw new PackageException(string.Format(CultureInfo.InvariantCulture, "The sub-container, linked to provider {0}, was not created.", subContainerDescription.IdProvider.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Restores all the sub-container present on the given container.
        /// </summary>
        /// <remarks>
        /// Passes the container parent at the provider.
        /// </remarks>
        protected virtual void RestoreSubContainers(Container containerParent)
        {
            // Only direct Container children are handled here; deeper levels are reached because
            // each provider's RestoreContainer recurses in turn. Plain elements are left to
            // RestoreElementOfContainer.
            foreach (ElementBase element in containerParent.Content)
            {
                Container container = element as Container;
                if (container != null)
                {
                    ContainerProviderBase provider = GetProvider(container.ContainerDescription.IdProvider);
                    if (provider != null)
                    {
                        provider.RestoreContainer(container);
                    }
                }
            }
        }
	}
}
