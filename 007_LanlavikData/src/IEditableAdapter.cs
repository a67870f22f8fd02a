using System.Reflection;

namespace Lanlavik.Data
{
    /// <summary>
    /// Adaptateur éditable : lit et écrit les propriétés de l'entité adaptée.
    /// </summary>
    public interface IEditableAdapter
    {
        /// <summary>L'entité adaptée.</summary>
        object Entity { get; }
        /// <summary>Lit la valeur d'une propriété.</summary>
        object ReadProperty(PropertyInfo property);
        /// <summary>Écrit la valeur d'une propriété.</summary>
        void WriteProperty(PropertyInfo property, object value);
    }

    /// <summary>
    /// Adaptateur éditable d'une entité de type <typeparamref name="TEntity"/>.
    /// </summary>
    public interface IEditableAdapter<TEntity> : IEditableAdapter
    {
        /// <summary>L'entité adaptée.</summary>
        new TEntity Entity { get; }
    }
}
