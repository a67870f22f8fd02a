using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Résultat métier simplifié, transportable par les services.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SimpleBusinessResultV2
    {
        private List<SimpleViolationV2> _violations;

        /// <summary>Violations du résultat.</summary>
        [DataMember]
        public List<SimpleViolationV2> Violations
        {
            get { return _violations ?? (_violations = new List<SimpleViolationV2>()); }
            set { _violations = value; }
        }
    }

    /// <summary>
    /// Résultat métier simplifié portant une valeur.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SimpleBusinessResultV2<T> : SimpleBusinessResultV2
    {
        /// <summary>Valeur retournée.</summary>
        [DataMember]
        public T Value { get; set; }
    }
}
