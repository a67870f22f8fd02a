using System;

namespace Lanlavik.Data
{

    /// <summary>
    ///  Cet attribut est utilisé pour surcharger la chaine de description d'une business entity.
    ///
    /// 0 => valeur de la clé
    /// 1 => code de la business entity
    /// 2 => libelle de la business entity
    ///
    /// Si l'attribut n'est pas défini on utilise la chaîne "{0}"
    ///
    /// Dans l'exemple suivant, la chaîne de description utilisée est la valeur de la clé (vu que la chaîne contient le caractère 0)
    ///
    /// <code>
    /// [KeyDescription("{0}")]
    /// public class MyClassExample
    /// {
    ///  [Key]
    ///  public string Code { get; set; }
    ///
    ///  public string Libelle { get; set; }
    /// }
    ///</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class KeyDescriptionAttribute : Attribute
    {
        #region Constructeur

        /// <summary>
        /// Initialisation de la classe KeyDescriptionAttribute
        /// </summary>
        /// <param name="format">Format d'affichage de la description</param>
        public KeyDescriptionAttribute(string format)
        {
            // The format is stored as given, with no check of its placeholders.
            Format = format;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Recupére la chaîne de description définie par l'attribut
        /// </summary>
        public string Format
        {
            // Placeholders per the class summary: 0 is the key value, 1 the code, 2 the label.
            get;
            private set;
        }
        #endregion
    }
}
