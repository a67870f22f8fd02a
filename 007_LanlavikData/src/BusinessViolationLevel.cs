using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Niveau de gravité d'une violation métier.
    /// </summary>
    [DataContract]
    public enum BusinessViolationLevel
    {
        /// <summary>Erreur : l'opération a échoué.</summary>
        [EnumMember]
        Error,
        /// <summary>Avertissement : l'opération a abouti avec réserve.</summary>
        [EnumMember]
        Warning,
    }
}
