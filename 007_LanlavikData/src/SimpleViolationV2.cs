using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Violation simplifiée, transportable par les services.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SimpleViolationV2
    {
        /// <summary>Code d'erreur métier.</summary>
        [DataMember]
        public int ErrorKind { get; set; }
        /// <summary>Niveau de la violation.</summary>
        [DataMember]
        public SimpleViolationLevelV2 Level { get; set; }
        /// <summary>Message de la violation.</summary>
        [DataMember]
        public string Message { get; set; }
    }
}
