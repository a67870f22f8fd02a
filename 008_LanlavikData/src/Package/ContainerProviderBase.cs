using System;
using System.Globalization;
using Lanlavik.Data.Backup;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Fournisseur abstrait de container.
    /// </summary>
    [BackupRegister("F3130CDB-AA52-4C3A-AB32-85FFC23AF9C1")]
    public abstract class ContainerProviderBase
    {
        #region Fields

        /// <summary>
        /// Set by the manager when it creates a provider. Without it, ProviderContext is null and
        /// only private providers are searched.
        /// </summary>
        private ContainerProviderManager _providerManager;

        /// <summary>
        /// Le ProviderManager est responsable de la prise en compte de cette instance de provider.
        /// Il injecte sa référence dans toutes les instances et sous-instances des providers qu'il gère.
        /// </summary>
        internal ContainerProviderManager ProviderManager
        {
            set
            {
                _providerManager = value;
            }
        }

        #endregion

        #region Properties

        public object ProviderContext
        {
            get
            {
                // The context is not held by the provider. It is always read from the manager, so
                // every provider of one run sees the same object.
                if (_providerManager != null)
                {
                    return _providerManager.ProviderContext;
                }

                return null;
            }
        }

        #endregion

        #region Methods

        #region Protected Methods

        /// <summary>
        /// Renvoyer l'instance du provider correspondant à l'identifiant.
        /// </summary>
        /// <param name="idProvider">Identifiant de recherche du provider.</param>
        /// <returns>Provider correspondant ou null si non trouvé.</returns>
        protected ContainerProviderBase GetProvider(Guid? idProvider)
        {
            // Private providers are searched first, then the manager's registry.
            var myProvider = GetPrivateProvider(idProvider);

            if ((myProvider == null) && (_providerManager != null))
            {
                myProvider = _providerManager.GetProvider(idProvider);
            }

            if (myProvider != null)
            {
                // The manager reference is passed down, so nested providers reach the same
                // context.
                myProvider.ProviderManager = _providerManager;
            }

            return myProvider;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Génération de l'instance du container.
        /// </summary>
        /// <param name="containerDescription">Description du container à générer.</param>
        /// <param name="containerParent">Container de rattachement.</param>
        /// <returns>Instance du container généré.</returns>
        internal Container GenerateContainer(ContainerDescription containerDescription, Container containerParent)
        {
            if (containerDescription == null)
            {
                throw new ArgumentNullException("containerDescription", "A container can't be created if her description isn't given.");
            }

            // Sub-descriptions are completed before the container is created from the description.
            PrepareGenerateContainer(containerDescription);

            var container = this.CreateContainer(containerDescription);

            // The container is attached to its parent before its content is generated.
            if (containerParent != null)
            {
                containerParent.Add(container);
            }

            if (container == null)
            {
                throw new PackageException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The sub-container, linked to provider {0}, was not created.", containerDescription.IdProvider.ToString()));
            }

            // The container's own elements are created before its sub-containers.
            GenerateContent(container);

            return container;
        }

        private void PrepareGenerateContainer(ContainerDescription containerDescription)
        {
            this.CompleteSubDescriptions(containerDescription);
        }

        private void GenerateContent(Container container)
        {
            // Contenu du conteneur
            this.CreateElementOfContainer(container);
            // Création des sous-conteneurs
            this.GenerateSubContainers(container);
        }

        /// <summary>
        /// Restauration de l'instance du container et de ses sous-containers.
        /// </summary>
        /// <remarks>
        /// La description du container est la seule source d'information utilisé lors de la restauration du container.
        /// </remarks>
        /// <param name="container">Container à restaurer.</param>
        internal void RestoreContainer(Container container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container", "Restoring a container can not be held without providing a container.");
            }

            //
            // Après récupération du descriptif du conteneur.
            //
            this.RestoreElementOfContainer(container);
            // Same order as generation: own elements first, then sub-containers.
            this.RestoreSubContainers(container);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Renvoyer l'instance du provider correspondant à l'identifiant en recherchant en premier parmi les providers privés.
        /// </summary>
        /// <param name="idProvider">Identifiant de recherche du provider.</param>
        /// <returns>Provider correspondant ou null si non trouvé.</returns>
        protected virtual ContainerProviderBase GetPrivateProvider(Guid? idProvider)
        {
            // By default there are no private providers, and lookup falls through to the manager.
            return null;
        }

        /// <summary>
        /// Méthode permettant de définir le comportement générique de la manipulation d'une description d'un container.
        /// S'agit-il d'un container linéaire ou d'une typologie plus avancée à prévoir?
        /// </summary>
        protected virtual void CompleteSubDescriptions(ContainerDescription containerDescription)
        {
        }

        /// <summary>
        /// Création des sous-conteneurs dans le conteneur indiqué.
        /// </summary>
        /// <param name="containerParent">A list!:instance du container parent.</param>
        /// La description du container pourra être utilisé pour adapter le bon comportement de la méthode.
        protected void GenerateSubContainers(Container containerParent)
        {
            // Depth-first: each sub-container, and its own children, is generated by the provider
            // named in its description.
            foreach (ContainerDescription subcontainerDescription in containerParent.ContainerDescription.ContainerDescriptions)
            {
                var provider = this.GetProvider(subcontainerDescription.IdProvider);

                // A null provider skips that sub-description silently.
                if (provider != null)
                {
                    var generatedContainer = provider.GenerateContainer(subcontainerDescription, containerParent);
                    if (generatedContainer == null)
                    {
                        throw new PackageException(
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "The sub-container, linked to provider {0}, was not created.", subcontainerDescription.IdProvider.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Restauration des sous-containers du container indiqué.
        /// </summary>
        /// <param name="containerParent">Container où les sous-containers doivent être restaurés.</param>
        protected virtual void RestoreSubContainers(Container containerParent)
        {
            // Only Container entries are visited here. Plain elements are left to
            // RestoreElementOfContainer.
            foreach (ElementBase element in containerParent.Content)
            {
                if (element is Container)
                {
                    var subContainer = (Container)element;
                    ContainerProviderBase provider = this.GetProvider(subContainer.ContainerDescription.IdProvider);
                    // Same skip rule as generation: an unresolved provider leaves that
                    // sub-container unrestored.
                    if (provider != null)
                    {
                        provider.RestoreContainer(subContainer);
                    }
                }
            }
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Création de l'instance d'un container.
        /// </summary>
        protected abstract Container CreateContainer(ContainerDescription containerDescription);

        /// <summary>
        /// Création du contenu du conteneur.
        /// </summary>
        /// <remarks>
        /// Il appartient à l'utilisateur de surcharger la méthode CreateElementOfContainer pour gérer le cas de son provider.
        /// </remarks>
        /// <param name="containerGenerated">Container généré.</param>
        protected abstract void CreateElementOfContainer(Container containerGenerated);

        /// <summary>
        /// Restauration du contenu d'un conteneur.
        /// </summary>
        /// <remarks>
        /// Il appartient à l'utilisateur de surcharger la méthode RestoreElementOfContainer pour gérer le cas de son provider.
        /// </remarks>
        /// <param name="containerParent">A list!:instance du container</param>
        protected abstract void RestoreElementOfContainer(Container containerParent);

        #endregion

        #endregion
    }
}
