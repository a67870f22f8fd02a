using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Classe générale permettant de créer une structure de valeurs identifiée
    /// </summary>
    public class NamedValue
    {
        /// <summary>
        /// Initialise un nouvelle instance de NamedValue
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public NamedValue() 
        { 
        }

        /// <summary>
        /// Identifiant
        /// </summary>
        public string Code { get; internal set; }
    }
}
