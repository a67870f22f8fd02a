using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Résultat simple des services exposés aux applications tierces : un code d'erreur (0 en
    /// cas de succès) et son message.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SimpleBusinessResult
    {
        /// <summary>Code de l'erreur ; 0 en cas de succès.</summary>
        [DataMember]
        public int ErrorId { get; set; }

        /// <summary>Message de l'erreur.</summary>
        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>Vrai quand aucune erreur n'est portée.</summary>
        public bool IsSuccess
        {
            get { return ErrorId == 0; }
        }
    }

    /// <summary>
    /// Résultat simple portant une valeur.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SimpleBusinessResult<T> : SimpleBusinessResult
    {
        /// <summary>Valeur retournée.</summary>
        [DataMember]
        public T Value { get; set; }
    }
}
