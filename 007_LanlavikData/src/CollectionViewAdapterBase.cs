namespace Lanlavik.Data
{
    /// <summary>
    /// Adaptateur de ICollectionView pour EnhancedBindingList
    /// </summary>
    public abstract class CollectionViewAdapterBase 
    {
        private OwnedEditableObjectBase _owner = null;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="owner">Le OwnedEditableObjectBase proprietaire</param>
        public CollectionViewAdapterBase(OwnedEditableObjectBase owner)
        {
            // BeforeAddNew and BeforeRemove use the owner, so it must be set before either runs.
            _owner = owner;
        }
        
        /// <summary>
        /// Le OwnedEditableObjectBase proprietaire.
        /// </summary>
        protected OwnedEditableObjectBase Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Methode appelée avant chaque ajout d'un élément.
        /// </summary>
        protected virtual void BeforeAddNew()
        {
            //on intègre la sauvegarde du dataset dans la méthode addNew, sinon la sauvegarde est fait uniquement
            //si l'ajout est fait directement sur le dataset. cela permet notamment de gérer la disponibilité du 
            //bouton undo.
            _owner.CreateBackup();
        }

        /// <summary>
        /// Methode appelée avant chaque suppression d'un élément.
        /// </summary>
        protected virtual void BeforeRemove()
        {
            //On gère de la même manière que l'utilisation du dataset directement.
            _owner.CreateBackup();
        }
    }
}
