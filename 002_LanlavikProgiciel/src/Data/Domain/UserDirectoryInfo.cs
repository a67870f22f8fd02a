using Lanlavik.Security;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Information de registre d'utilisateurs
    /// </summary>
    public class UserDirectoryInfo
    {
        /// <summary>
        /// Permet de savoir si le service autorise le changement de mot de passe
        /// </summary>
        public bool CanChangePassword { get; set; }

        /// <summary>
        /// Determine wether there could be multiple domains to authenticate on.
        /// </summary>
        public bool AreDomainsSupported { get; set; }

        /// <summary>
        /// Si à true, le service dispose de la collection UniqueUsersList pour pouvoir renseigner les informations de localisation des utilisateurs.
        /// </summary>
        public bool HasUniqueUser { get; set; }

        /// <summary>
        /// Determine wether user authentication must be performed by the remote user directory or by the local security entities layer
        /// </summary>
        public bool UseEmbeddedSecurity { get; set; }

        /// <summary>
        /// Determine wether azure ad authentification is enabled or not
        /// </summary>
        public bool IsAzureADAuthentificationEnabled { get; set; }
    }
}
