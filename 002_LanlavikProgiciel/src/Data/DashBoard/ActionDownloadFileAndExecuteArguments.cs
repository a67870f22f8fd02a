using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.DashBoard
{
    /// <summary>
    /// Arguments d'une action "CSDKBtnDownloadFileAndExecute"
    /// </summary>
    [DataContract]
    public class ActionDownloadFileAndExecuteArguments
    {
        /// <summary>
        /// Obtient ou définit le type du fichier a telecharguer puis executer
        /// </summary>
        [DataMember]
        public string FileType { get; set; }

        /// <summary>
        /// Obtient ou définit l'Url du fichier a telecharguer puis executer
        /// </summary>
        [DataMember]
        public Uri FileUrl { get; set; }

        /// <summary>
        /// Obtient ou définit si le fichier doit etre télécharger que d'une seule fois
        /// si true, cela permet de verifier que l'utilisateur a travailler avec le dernier fichier telecharger
        /// </summary>
        [DataMember]
        public bool IsATreatmentOnce { get; set; }
    }
}
