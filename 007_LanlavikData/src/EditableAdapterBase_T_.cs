using Lanlavik.Data.Backup;
using Lanlavik.Data.Internal;
using Lanlavik.Data.MetaData;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe générique de la View qui définit les accés aux données.
    /// </summary>
    /// <typeparam name="TEntity">Le type de la couche métier</typeparam>
    /// <remarks>
    /// Ne peut être hérité par une classe de la même assembly
    /// </remarks>
    public abstract class EditableAdapterBase<TEntity> : EditableAdapterBase, IEditableAdapter<TEntity> where TEntity : class
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="EditableAdapterBase{TEntity}"/> possédant les comportements par défaut.
        /// </summary>
        public EditableAdapterBase()
            : base(typeof(TEntity), null)
        { }

        /// <summary>
        /// Retourne la ViewModel en cours.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public TEntity Entity
        {
            // The cast is unchecked at this level; the base getter creates an instance of the
            // entity type when none is set, so a wrongly initialized entity of another type fails
            // here with an invalid cast.
            get { return (TEntity)base.Entity; }
        }

        /// <summary>
        /// Retourne l'entité en cours d'édition à affecter aux entités sous jacentes.
        /// </summary>
        [NotifyPropertyChangedOptions(false)]
        public TEntity UpdatingEntity
        {
            // The buffered copy is rebuilt lazily after any write, cancel or end of edit, so two
            // reads may return different instances.
            get { return (TEntity)base.UpdatingEntity; }
        }

        /// <summary>
        /// Construit une nouvelle instance du Memento.
        /// </summary>
        /// <returns>
        /// Le Memento construit.
        /// </returns>
        internal override ProgressiveMemento CreateProgressiveMementoInternal(ProgressiveMemento childMemento)
        {
            // The memento captures the current entity together with this adapter and chains the
            // child memento so nested edits can be restored in order.
            return new EntityProgressiveMemento<TEntity>(Entity, this, childMemento);
        }

        /// <summary>
        /// Affecte une instance du type de l'entité.
        /// </summary>
        /// <param name="entity">L'instance de l'entité dont on souhaite reporter les valeurs.</param>
        /// <param name="isDeepCopy">Effectue une copie en profondeur si true.</param>
        public void SetValues(TEntity entity, bool isDeepCopy)
        {
            // When the deep flag is set, read-only wrapped properties are copied into their child
            // views instead of being skipped.
            SetValuesInternal(entity, isDeepCopy);
        }
    }
}
