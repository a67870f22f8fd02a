using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Base de tout adaptateur géré par un <see cref="EditableAdapterFactory"/>.
    /// </summary>
    public interface IEditableAdapterBase
    {
        /// <summary>Affecte l'entité adaptée.</summary>
        void InitializeEntity(object entity);
        /// <summary>Affecte la fabrique d'adaptateurs.</summary>
        void InitializeAdapterFactory(EditableAdapterFactory factory);
        /// <summary>L'entité adaptée.</summary>
        object Entity { get; }
        /// <summary>Le type de l'entité adaptée.</summary>
        Type EntityType { get; }
    }
}
