using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Input
{
    /// <summary>
    /// Cette classe associe les identifiants d'ergonomies avec les informations d'usage (Nombre d'éxecutions et dernière date d'éxecution)
    /// </summary>
    public class ActionUseData
    {
        /// <summary>
        /// Obtient ou définie l'id de l'ergonomie.
        /// </summary>
        [DataMemberAttribute(Name = "Id")]
        public string Id
        {
            // The class has no DataContract attribute, so DataContractSerializer ignores these
            // DataMember names and uses the property names. Here they are identical.
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie le nombre d'éxecution.
        /// </summary>
        [DataMemberAttribute(Name = "NbExecuted")]
        public int NbExecuted 
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie la dernière date d'éxecution.
        /// </summary>
        [DataMemberAttribute(Name = "LastDate")]
        public DateTime LastDate
        {
            // Stays DateTime.MinValue until set.
            get;
            set;
        }

        /// <summary>
        /// Initialise une nouvelle instance de l'objet <see cref="ActionUseData"/>
        /// </summary>
        public ActionUseData()
        {
        }
    }
}
