using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Représente la localisation d'un fichier de sauvegarde sur le web
    /// </summary>
    [DataContract]
    [KnownType(typeof(BackupLocationDescriptionBase))]
    [KnownType(typeof(WebLocationType))]
    public class BackupLocationDescriptionWeb : BackupLocationDescriptionBase
    {
        /// <summary>
        /// Url du web service distant
        /// </summary>
        [DataMember(Name = "UrlWebService")]
        private readonly String _linkWebService;

        /// <summary>
        /// Identité du client
        /// </summary>
        [DataMember(Name = "ClientIdentity")]
        private readonly String _clientIdentity;

        /// <summary>
        /// type de localisation distante sur le web
        /// </summary>
        [DataMember(Name = "WebLocationType")]
        private readonly WebLocationType _webLocation;

        /// <summary>
        /// Url du web service distant
        /// </summary>
        public String LinkWebService { get { return _linkWebService; } }

        /// <summary>
        /// Identité du client
        /// </summary>
        public String ClientIdentity { get { return _clientIdentity; } }

        /// <summary>
        /// type de localisation distante sur le web
        /// </summary>
        public WebLocationType WebLocationType { get { return _webLocation; } }


        /// <summary>
        /// Indique si la localisation du fichier est toujours disponible (par exemple pour des fichiers en dyn server qui ne serai plus dispo)        
        /// </summary>
        internal override Boolean IsAvailable() { return !String.IsNullOrEmpty(_linkWebService); }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="label">Chemin virtuel</param>
        /// <param name="linkWebService">Url du web service distant</param>
        /// <param name="clientIdentity">identité du client</param>
        /// <param name="webLocation">type de localisation distante sur le web</param>
        public BackupLocationDescriptionWeb(String label, String linkWebService, String clientIdentity, WebLocationType webLocation)
            : base(label)
        {
            _linkWebService = linkWebService;
            _clientIdentity = clientIdentity;
            _webLocation = webLocation;
        }
    }
}
