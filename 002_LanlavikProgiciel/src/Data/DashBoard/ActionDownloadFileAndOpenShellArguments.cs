using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.DashBoard
{
    /// <summary>
    /// Arguments d'une action telechargement de fichier
    /// </summary>
    [DataContract]
    public class ActionDownloadFileAndOpenShellArguments
    {
        /// <summary>
        /// Obtient ou définit l'Url du fichier à télécharger
        /// </summary>
        [DataMember]
        public Uri FileUrl { get; set; }
    }
}
