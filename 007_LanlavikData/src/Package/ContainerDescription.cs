using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Allows you to describe the contents of a container.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ElementDescription))]
    [KnownType(typeof(ElementBaseDescription))]
    [KnownType(typeof(DescriptionCollection))]
    public class ContainerDescription : ElementBaseDescription
    {
        #region Attributes

        /// <summary>
        /// ID unique du gestionnaire du container.
        /// </summary>
        [DataMember(Name = "IdProvider")]
        private Guid? _idProvider;

        /// <summary>
        /// La liste des containers et éléments enfants.
        /// </summary>
        [DataMember(Name = "SubDescriptions")]
        private DescriptionCollection _descriptions;

        #endregion

        #region Properties

        /// <summary>
        /// ID unique du gestionnaire du container.
        /// </summary>
        public Guid? IdProvider
        {
            // Returns the shared value even after freezing; freezing only blocks writes.
            get { return _idProvider; }
            set
            {
                // Writes after freezing are dropped silently, unlike the Add methods, which throw.
                if (!this.IsFrozen)
                    _idProvider = value;
            }
        }

        /// <summary>
        /// Contenu du conteneur
        /// </summary>
        public IEnumerable<ElementBaseDescription> Descriptions
        {
            // Exposes the live collection, not a snapshot, so later additions show up while
            // enumerating.
            get { return _descriptions; }
        }

        /// <summary>
        /// Les descriptions des sous-containers.
        /// </summary>
        public IEnumerable<ContainerDescription> ContainerDescriptions
        {
            // Computed by the collection; any split between containers and elements is decided
            // there.
            get { return _descriptions.ContainerDescriptions; }
        }

        /// <summary>
        /// Les descriptions des éléments.
        /// </summary>
        public IEnumerable<ElementDescription> ElementDescriptions
        {
            get { return _descriptions.ElementDescriptions; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Permettre d'ajouter une sous-conteneur.
        /// </summary>
        public void AddContainerDescription(ContainerDescription containerDescription)
        {
            if (containerDescription == null)
            {
                // Null is rejected before the frozen check, so a null argument always gives
                // ArgumentNullException even on a frozen description.
                throw new ArgumentNullException("containerDescription",
                    "A sub-description will be not void, if you want adding her.");
            }

            // A frozen description refuses new children by throwing rather than ignoring them.
            if (!this.IsFrozen)
            {
                _descriptions.Add(containerDescription);
            }
            else
            {
                // Callers who build a tree must finish adding children before Freeze is called
                // anywhere above them.
                throw new PackageException(
                    "You can't modifiy the list of 'ContainerDescription' when the description is freezed.");
            }
        }

        /// <summary>
        /// Permettre d'ajouter un élément.
        /// </summary>
        public void AddElementDescription(ElementDescription elementDescription)
        {
            if (elementDescription == null)
                {
                throw new ArgumentNullException("elementDescription",
                    "A element will be not void, if you want adding her.");
            }

            if (!this.IsFrozen)
            {
                _descriptions.Add(elementDescription);
            }
            else
            {
                throw
                    new PackageException(
                        "You can't modifiy the list of 'ElementDescription' when the description is freezed.");
            }
        }

        /// <summary>
        /// Fige la description des sous-elements.
        /// </summary>
        protected override void InternalFreeze()
        {
            // Freezing recurses through every child, so freezing the root freezes the whole tree.
            foreach (ElementBaseDescription description in this._descriptions)
            {
                description.Freeze();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur de la classe par défaut.
        /// </summary>
        public ContainerDescription()
            : this(null, null)
        {
        }

        /// <summary>
        /// Constructeur de la classe avec l'ID du gestionnaire.
        /// </summary>
        public ContainerDescription(Guid? idProvider)
            : this(idProvider, null)
        {
        }

        /// <summary>
        /// Constructeur de la classe avec l'ID du gestionnaire.
        /// </summary>
        /// <param name="containerDescriptionParent">Instance du container parent, si rempli le conteneur courant sera rajouté aux sous-conteneur de celui-ci.</param>
        public ContainerDescription(Guid? idProvider, ContainerDescription containerDescriptionParent)
        {
            // Initialisation.
            _idProvider = idProvider;
            // The collection must exist before the parent link below, because the parent may
            // enumerate it later.
            _descriptions = new DescriptionCollection();

            // Rajoute à la liste du conteneur parent si passer en paramètre.
            if (containerDescriptionParent != null)
                containerDescriptionParent.AddContainerDescription(this);
        }

        /// <summary>
        /// Constructeur de copie de la classe <see cref="ContainerDescription"/>, la liste des sous-descriptions est partagée.
        /// </summary>
        /// <param name="description">Description d'un conteneur.</param>
        public ContainerDescription(ContainerDescription description)
            : base(description)
        {
            if (description != null)
            {
                _idProvider = description._idProvider;
                // Both copies share one collection: a child added through either one appears in
                // both, and freezing one freezes the other's children.
                _descriptions = description._descriptions;
            }
            else
            {
                // A null source still yields a usable empty container, so Descriptions is never
                // null.
                _descriptions = new DescriptionCollection();
            }
        }
        #endregion
    }
}
