using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// A conceptual container for views on the package. With multiple fathers and children possibles.
    /// </summary>
    public class Container : ElementBase
    {
        /// <summary>
        /// Children in insertion order; Add also sets each child's Parent to this container.
        /// </summary>
        private Collection<ElementBase> _contents;

        #region Attributes
        /// <summary>
        /// The number of contents contained in.
        /// </summary>
        public int ContentCount
        { get { return this._contents.Count; } }
    
        /// <summary>
        /// Get the contents contained in the container.
        /// </summary>
        public IEnumerable<ElementBase> Content
        { get { return this._contents; } }

        /// <summary>
        /// Obtient la liste des éléments sous forme d'élément, enfant direct de l'élément courant.
        /// </summary>
        public IEnumerable<Element> Elements
        {
            get
            {
                // Builds a fresh collection on every call, so callers get a filtered snapshot and
                // changes to it do not reach the container.
                Collection<Element> elements = new Collection<Element>();

                foreach (ElementBase newElement in this._contents)
                {
                    // Nested containers are skipped; only direct Element children are returned.
                    Element child = newElement as Element;
                    if (child != null)
                        elements.Add(child);
                }

                return elements;
            }
        }

        /// <summary>
        /// Description of the container.
        /// </summary>
        public ContainerDescription ContainerDescription
        {
            // Null when the base description is not a ContainerDescription.
            get { return this.Description as ContainerDescription; }
            set { this.Description = value; }
        }
        #endregion

        /// <summary>
        /// Initialization of a new instance of <see cref="Container"/> class.
        /// </summary>
        public Container() : base()
        { this._contents = new Collection<ElementBase>(); }

        /// <summary>
        /// Ajoute l'élément donnée au container.
        /// </summary>
        /// <param name="newElement">Elément à ajouter sur ce container parent.</param>
        internal void Add(ElementBase newElement)
        {
            if (newElement == null)
                throw new ArgumentNullException("newElement", "The addition can be done with a null element");
        
            this._contents.Add(newElement);
            // Parent is set after the child is stored, so the child can reach the serializer
            // through GetSerializer once added.
            newElement.Parent = this;
        }

        /// <summary>
        /// Obtient le serializer dont le container appartient.
        /// </summary>
        internal virtual ContainerRootSerializerBase GetSerializer()
        {
            // Walks up the parent chain; an override at the top of the chain supplies the
            // serializer, otherwise a detached container yields null.
            if (this.Parent != null)
                return this.Parent.GetSerializer();

            return null;
        }

        #region OVERRIDE
        /// <summary>
        /// Override afin de spécialiser le type de description autorisé.
        /// </summary>
        /// <param name="description">Une description spécialisée de container.</param>
        protected override void UpdateDescription(ElementBaseDescription description)
        {
            // Any other description type is refused, so ContainerDescription on a container is
            // never the null of a failed cast once set through this path.
            if ((description as ContainerDescription) == null)
                throw new PackageException("The description of a container will be a 'ContainerDescription' type.");

            base.UpdateDescription(description);
        }
        #endregion
    
        #region STATICS
        /// <summary>
        /// Créer un élément de container dont l'élément possède un nouvel <see cref="ElementDescription"/> depuis un <see cref="Container"/>.
        /// </summary>
        /// <param name="container">Le container qui héberge l'élément de container.</param>
        /// <returns>L'élement de container crée et initialisé.</returns>
        public static Element CreateElement(Container container)
        { return CreateElement(new ElementDescription(), container); }

        /// <summary>
        /// Créer un élément de container depuis un <see cref="Container"/>.
        /// </summary>
        /// <param name="container">Le container qui héberge l'élément de container.</param>
        /// <returns>L'élement de container crée et initialisé.</returns>
        internal static Element CreateElement(ElementDescription elementDescription, Container container)
        { return CreateElement(elementDescription, container, true); }

        /// <summary>
        /// Créer un élément de container depuis un <see cref="Container"/>.
        /// </summary>
        /// <param name="container">Le container qui héberge l'élément de container.</param>
        /// <returns>L'élement de container crée et initialisé.</returns>
        internal static Element CreateElement(ElementDescription elementDescription, Container container, bool addDescription)
        {
            // Container is checked before the description, so with both null the container error
            // is reported.
            if (container == null)
                throw new ArgumentNullException("container", "The item can not be generated if its container is null.");
            if (elementDescription == null)
                throw new ArgumentNullException("elementDescription", "The item can not be generated from a business information anywhere.");

            Element element = new Element();
            element.ElementDescription = elementDescription;
            // The element is attached before its description is registered, so a missing container
            // description throws with the element already added to the container.
            container.Add(element);

            // Loading passes false because the description is already listed in the container
            // description being read; adding it again would duplicate it.
            if (addDescription == true)
            {
                if (container.ContainerDescription != null)
                    container.ContainerDescription.AddElementDescription(element.ElementDescription);
                else
                    throw new PackageException("The element generated was added to a container without an available description.");
            }

            return element;
        }
        #endregion
    }
}
