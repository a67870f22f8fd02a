using Lanlavik.ServiceModel.Streaming;
using Newtonsoft.Json;
using System.Net.Http;
using System.ServiceModel.Channels;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient
{
    /// <summary>
    /// Settings shared by the request helper, the launchers and the authentication step.
    /// </summary>
    public class WebApiRequestHelperParameter
    {
        #region Privates fields

        /// <summary>
        /// Defaults to true, so client passwords are sent through PasswordHelper.CryptPassword
        /// unless this is turned off.
        /// </summary>
        private bool _useEmbeddedSecurityForClientSide = true;
        private string _userLogon = null;
        private string _userPassword = null;
        /// <summary>
        /// Three states matter here: null means use the context's data set, empty means send no
        /// data set, and any other value overrides the context's.
        /// </summary>
        private string _dataSetLabel = null;

        /// <summary>
        /// Zero by default; this class does not say what the launchers do with a zero value.
        /// </summary>
        private int _timeout = 0;
        #endregion Privates fields

        #region Properties
        /// <summary>
        /// SSu cette valeur est à true,le login et le mot de passe utilisé pour l'authentification, doit être chiffré en dur
        /// Ne pas utiliser pour une pool d'application ASP.NET Web APi
        /// </summary>        
        public bool UseEmbeddedSecurityForClientSide
        {
            get
            {
                return _useEmbeddedSecurityForClientSide;
            }
            set
            {
                _useEmbeddedSecurityForClientSide = value;
            }
        }

        /// <summary>
        /// login d'authentification à utiliser pour l'authentification du service
        /// si cette valeur est vide, une exception est levée lors de l'authentification
        /// </summary>
        public string UserLogon
        {
            get
            {
                return _userLogon;
            }
            set
            {
                _userLogon = value;
            }
        }

        /// <summary>
        /// password à utiliser pour l'authentification du service
        /// si cette valeur est vide, une exception est levée lors de l'authentification
        /// </summary>
        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                _userPassword = value;
            }
        }

        /// <summary>
        /// Jeu de données sur lequel l'utilisateur doit se connecter
        /// si cette valeur est nulle ou vide, la connexion sera faite sur le jeu de données en cours du serveur
        /// </summary>
        public string DataSetLabel
        {
            get
            {
                return this._dataSetLabel;
            }
            set
            {
                this._dataSetLabel = value;
            }
        }

        /// <summary>
        /// Not read anywhere in these files; its unit and the meaning of zero depend on the
        /// launchers that consume it.
        /// </summary>
        public int Timeout
        {
            get
            {
                return this._timeout;
            }

            set
            {
                this._timeout = value;
            }
        }
        #endregion Properties
    }
}
