using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Niveau d'une violation transportée par un <see cref="SimpleBusinessResultV2"/>.
    /// </summary>
    [DataContract]
    public enum SimpleViolationLevelV2
    {
        /// <summary>Erreur.</summary>
        [EnumMember]
        Error,
        /// <summary>Avertissement.</summary>
        [EnumMember]
        Warning,
    }
}
