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
        /// <summary>Information : l'opération a abouti.</summary>
        [EnumMember]
        Information,
        /// <summary>Alerte : une erreur (même valeur que <see cref="Error"/>).</summary>
        Alert = Error,
    }
}
