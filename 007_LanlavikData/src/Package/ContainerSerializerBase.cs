#region Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Cet objet définit les caractéristiques communes à tout objet que ce soit qui 
    /// entre en jeu dans la composition d'un package.
    /// </summary>
    [DataContract]
    [KnownType(typeof(BusinessInfoDictionary))]
    [KnownType(typeof(BusinessInfo))]
    public class ElementBaseDescription
    {
        /// <summary>
        /// Internal so that derived descriptions can check it in their own setters.
        /// </summary>
        [DataMember(Name="IsFrozen")]
        internal bool _isFrozen;

        [DataMember(Name="BusinessInfos")]
        BusinessInfoDictionary _businessInfos;
        
        #region Constructors
        /// <summary>
        /// Construit une nouvelle instance de <see cref="ElementBaseDescription"/>.
        /// </summary>
        public ElementBaseDescription()
        {
            _isFrozen = false;
            _businessInfos = new BusinessInfoDictionary();
        }

        /// <summary>
        /// Construit une nouvelle instance de <see cref="ElementBaseDescription"/>.
        /// </summary>
        /// <param name="description">La description d'origine.</param>
        public ElementBaseDescription(ElementBaseDescription description) : this()
        {
            // A null source gives an empty, unfrozen description.
            if(description != null)
            {
                _isFrozen = description._isFrozen;
                foreach (KeyValuePair<Guid, BusinessInfo> pair in description._businessInfos)
                {
                    _businessInfos.Add(pair.Value);
                }
            }
        }
        #endregion
        #region Attributs
        /// <summary>
        /// Cette methode permet de savoir si un package a eté décrit par le provider.
        /// Par défaut elle renvoie non (false)
        /// </summary>
        public bool IsFrozen
        {
            get
            {
                return _isFrozen;
            }

            // Set directly by the serializer to unfreeze a root description briefly while it is
            // closing.
            internal set
            {
                _isFrozen = value;
            }
        }

        /// <summary>
        /// Permet d'obtenir les informations qui caractérisent le package.
        /// </summary>
        public IEnumerable<BusinessInfo> BusinessInfos
        {
            get
            {
                return _businessInfos.Values;
            }
        }
        #endregion
        #region Méthodes
        /// <summary>
        /// Ajoute une information particulière sur le package.
        /// </summary>
        /// <param name="businessInfo">L'information a caractériser.</param>
        public void AddBusinessInfo(BusinessInfo businessInfo)
        {
            // Once frozen, adding throws instead of being silently ignored.
            if (!_isFrozen)
            {
                _businessInfos.Add(businessInfo);
            }
            else
            {
                throw new PackageException("You can't modifiy the list of 'BusinessInfo' when the description is freezed.");
            }
        }

        /// <summary>
        /// Renvoie une information particulière sur le package par son Id.
        /// </summary>
        /// <param name="businessInfoId">L'ID de l'information désirée.</param>
        public BusinessInfo GetBusinessInfo(Guid businessInfoId)
        {
            if (string.IsNullOrEmpty(businessInfoId.ToString()))
            {
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");
            }

            return _businessInfos.GetBusinessInfo(businessInfoId);
        }

        /// <summary>
        /// Demande si l'èlément est contenu dans l'element.
        /// </summary>
        /// <param name="businessInfoId">L'ID de l'information désirée.</param>
        /// <returns>True si elle est présente.</returns>
        public bool Contains(Guid businessInfoId)
        {
            if (string.IsNullOrEmpty(businessInfoId.ToString()))
            {
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");
            }

            return _businessInfos.ContainsKey(businessInfoId);
        }

        /// <summary>
        /// Retire une information particulière de la description et la renvoie.
        /// </summary>
        /// <param name="businessInfoId">L'ID de l'information désirée.</param>
        /// <returns>True si elle à bien été retirée.</returns>
        public bool RemoveInfo(Guid businessInfoId)
        {
            if (string.IsNullOrEmpty(businessInfoId.ToString()))
            {
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");
            }

            // Returns true when the id is absent, so only a failed removal of an existing entry
            // returns false.
            bool removeResult = true;

            if(_businessInfos.ContainsKey(businessInfoId))
            {
                removeResult = _businessInfos.Remove(businessInfoId);
            }

            return removeResult;
        }

        /// <summary>
        /// Freezes the object.
        /// </summary>
        internal void Freeze()
        {
            _isFrozen = true;

            foreach (KeyValuePair<Guid, BusinessInfo> bool_businessInfo in _businessInfos)
            {
                bool_businessInfo.Value.Freeze(); // Force to freeze.
            }

            // Internal freezing.
            InternalFreeze();
        }

        /// <summary>
        /// Freezes the object.
        /// </summary>
        protected virtual void InternalFreeze()
        {
            // rien à geler... Donc, on ne fait rien
        }
        #endregion
    }

    /// <summary>
    /// Liste de descriptions.
    /// </summary>
    [CollectionDataContract]
	public class DescriptionCollection : Collection<ElementBaseDescription>
	{
        /// <summary>
        /// Obtient la desciption d'un provider par son identifiant
        /// Si il est fourni.
        /// </summary>
        /// <param name="idProvider">L'id du provider</param>
        public ContainerDescription this[Guid idProvider]
        {
            get
            {
                ContainerDescription description = null;

                foreach (ElementBaseDescription elementDesc in this.Items)
                {
                    ContainerDescription containerDesc = elementDesc as ContainerDescription;
                    if (containerDesc != null)
                    {
                        // Returns the first container description with this provider id, or null
                        // if there is none.
                        if (containerDesc.IdProvider.Equals(idProvider))
                        {
                            description = containerDesc;
                            break;
                        }
                    }
                }

                return description;
            }
        }

        /// <summary>
        /// Les descriptions de conteneur de la liste.
        /// </summary>
        public IEnumerable<ContainerDescription> ContainerDescriptions
        {
            get
            {
                // Builds a new collection on each call, so changes to the result leave this list
                // unchanged.
                Collection<ContainerDescription> containers = new Collection<ContainerDescription>();

                foreach (ElementBaseDescription elementDesc in this.Items)
                {
                    ContainerDescription containerDesc = elementDesc as ContainerDescription;
                    if (containerDesc != null)
                    {
                        containers.Add(containerDesc);
                    }
                }

                return containers;
            }
        }

        /// <summary>
        /// Les descriptions d'elements de la liste.
        /// </summary>
        public IEnumerable<ElementDescription> ElementDescriptions
        {
            get
            {
                Collection<ElementDescription> elements = new Collection<ElementDescription>();

                foreach (ElementBaseDescription elementDesc in this.Items)
                {
                    ElementDescription descElement = elementDesc as ElementDescription;
                    if (descElement != null)
                    {
                        elements.Add(descElement);
                    }
                }

                return elements;
            }
        }
	}
}
