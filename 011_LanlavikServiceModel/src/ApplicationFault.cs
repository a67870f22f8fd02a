using System;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    ///     Classe traduisant les informations d'une exception côté serveur pour
    ///     une automatisation des FaultExceptions.
    /// </summary>
    [DataContract(Namespace = "http://schemas.vendor.example/ServiceModel/Exceptions/2010/01")]
    public class ApplicationFault
    {
        /// <summary>
        ///     Message de l'exception d'origine.
        /// </summary>
        /// <value>La chaîne du message.</value>
        [DataMember]
        public string OrigineExceptionMessage { get; set; }

        /// <summary>
        ///     StackTrace depuis au moins l'appel SingleChannel.Call.
        /// </summary>
        /// <value>
        ///     Chaîne du message d'erreur.
        /// </value>
        [DataMember]
        public string OrigineStackTrace { get; set; }

        /// <summary>
        ///     Date à laquelle l'exception d'origine a eu lieu.
        /// </summary>
        /// <value>La date interne du .NET Framework.</value>
        [DataMember]
        public DateTime OrigineDate { get; set; }

        /// <summary>
        ///     Type de l'exception d'origine.
        /// </summary>
        /// <value>Une chaîne de message du type de l'exception.</value>
        /// <remarks>
        ///     Impossible de passer une propriété de type "Type" à cause du mécanisme de sérialisation WCF.
        /// </remarks>
        [DataMember]
        public string OrigineExceptionType { get; set; }
    }
}
