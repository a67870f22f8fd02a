using System;

namespace Lanlavik.Data
{

    /// <summary>
    /// Cet attribut est utilisé dans les proprétés d'une classe pour l'indexation
    /// </summary>
    /// <example>
    /// Dans l'exemple suivant KeyAttribute est utilisé pour définir que
    /// Code est une propriété de l'index
    ///
    /// [KeyDescription(“{0}”)]
    /// <code>
    /// public class MyClassExample
    /// {
    /// [Key]
    /// public string Code { get; set; }
    ///
    /// public string Libelle { get; set; }
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class KeyAttribute : Attribute
    {
        #region Constructeur

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyAttribute"/> class.
        /// </summary>
        public KeyAttribute()
            : this(KeyUsage.Technical)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyAttribute"/> class.
        /// </summary>
        /// <param name="type">Le type de clef concerné par la propriété</param>
        public KeyAttribute(KeyUsage type)
        {
            // The parameterless constructor defaults to Technical. Any other KeyUsage value makes
            // EntityTypeCheck throw NotSupportedException when the type is scanned.
            Type = type;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Stock le type de clef implémenter par la property
        /// </summary>
        internal KeyUsage Type
        {
            // Internal, so only this assembly can see which usage a property declares.
            get;
            private set;
        }
        #endregion
    }
}
