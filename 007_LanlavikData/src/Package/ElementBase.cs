#region Directives
using System;
#endregion
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Cet objet définit les caractéristiques communes à tout objet que ce soit qui 
    /// entre en jeu dans la composition d'un package.
    /// </summary>
    public class ElementBase
    {
        #region Attributes
        Container _parent;

        ElementBaseDescription _description;
        #endregion

        #region Constructors
        /// <summary>
        /// Construit une nouvelle instance de <see cref="ElementBase"/>.
        /// </summary>
        public ElementBase()
        {
            _parent = null;
            _description = null;
        }
        #endregion
        #region Attributs
        /// <summary>
        /// Parent de l'element (soit un couche directement dans le package ou bien une couche status).
        /// </summary>
        public Container Parent
        {
            get
            {
                return _parent;
            }
            internal set
            {
                _parent = value;
            }
        }

        /// <summary>
        /// Permet d'obtenir la description de l'element.
        /// </summary>
        protected ElementBaseDescription Description
        {
            get
            {
                return _description;
            }

            // Goes through UpdateDescription so that subclasses can validate the type before it is
            // stored.
            set
            {
                UpdateDescription(value);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Cette méthode enregistre dans l'element la nouvelle description.
        /// </summary>
        /// <param name="description">La nouvelle description.</param>
        protected virtual void UpdateDescription(ElementBaseDescription description)
        {
            // An element's description can be replaced but never cleared.
            if (description == null)
            {
                throw new ArgumentNullException("description", "The description can't be void.");
            }

            _description = description;
        }
        #endregion
    }
}
