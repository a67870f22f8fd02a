using System;
using Lanlavik.Data.Backup;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Fournisseur de container.
    /// </summary>
    [BackupRegister("163B908F-F10A-4502-B660-46D7AEF5898F")]
    public class ContainerProvider : ContainerProviderBase
    {
        /// <summary>
        /// Création d'un container.
        /// </summary>
        /// <param name="containerDescription">Description du container.</param>
        /// <returns>Container généré.</returns>
        protected sealed override Container CreateContainer(ContainerDescription containerDescription)
        {
            // Every container needs a description, because sub-containers and elements are later
            // driven by it.
            if (containerDescription == null)
            {
                throw new ArgumentNullException("containerDescription", "The container can not be generated from any provider, any description.");
            }

            // The container only wraps its description here. Content is added afterwards by
            // CreateElementOfContainer.
            var container = new Container();
            container.ContainerDescription = containerDescription;
            return container;
        }

        /// <summary>
        /// Création du contenu du container.
        /// </summary>
        /// <remarks>
        /// Il appartient maintenant à l'utilisateur de surcharger la méthode CreateElementOfContainer pour gérer le cas de son provider.
        /// </remarks>
        /// <param name="containerGenerated">Instance du container généré.</param>
        protected override void CreateElementOfContainer(Container containerGenerated)
        {
        }

        /// <summary>
        /// Restauration du contenu d'un container.
        /// </summary>
        /// <remarks>
        /// Il appartient maintenant à l'utilisateur de surcharger la méthode RestoreElementOfContainer pour gérer le cas de son provider.
        /// </remarks>
        /// <param name="containerParent">A list!:instance du container</param>
        protected override void RestoreElementOfContainer(Container containerParent)
        {
        }
    }
}
