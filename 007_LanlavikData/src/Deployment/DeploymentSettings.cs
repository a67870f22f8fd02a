using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Contiens les paramètres utilisés par le moteur de déploiement.
    /// </summary>
    [DataContract]
    public class DeploymentSettings
    {
        /// <summary>
        /// Created on first read of NotifyAdresses, so callers never see null even when
        /// deserialization skipped the constructor and left this field unset.
        /// </summary>
        private List<string> _notifyAdresses;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DeploymentSettings" />.
        /// </summary>
        /// <param name="applicationName">Nom de l'application.</param>
        /// <param name="applicationPath">Chemin de l'application.</param>
        public DeploymentSettings(string applicationName, string applicationPath)
        {
            // The constructor only stores the two values; every flag starts false, and ClientId
            // and MailSettings stay null until set.
            ApplicationName = applicationName;
            ApplicationPath = applicationPath;
        }

        /// <summary>
        /// Gets or sets nom de l'application.
        /// </summary>
        /// <value>Le nom de l'application.</value>
        [DataMember]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets chemin de l'application.
        /// </summary>
        /// <value>Le chemin de l'application.</value>
        [DataMember]
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Gets or sets une valeur indiquant si une notification au démarrage est envoyée.
        /// </summary>
        /// <value>Vrai si la notification au démarrage est activée.</value>
        [DataMember]
        public bool EnableStartupNotification { get; set; }

        /// <summary>
        /// Gets or sets une valeur indiquant si les notifications par courier électronique sont activé.
        /// </summary>
        /// <value>Vrai si les notifications par courier électronique sont activées.</value>
        [DataMember]
        public bool EnableMailNotification { get; set; }

        /// <summary>
        /// Gets les addreses de courier électroniques qui seront notifvés lorsqu'une mise à jour est disponible.
        /// </summary>
        [DataMember]
        public IList<string> NotifyAdresses
        {
            get
            {
                // DataContract deserialization does not run constructors or field initializers, so
                // the list is built lazily here rather than at declaration.
                if (_notifyAdresses == null)
                {
                    // The getter always returns this same list instance, so adding to
                    // NotifyAdresses changes the settings directly.
                    _notifyAdresses = new List<string>();
                }

                return _notifyAdresses;
            }
        }

        /// <summary>
        /// Gets or sets une valeur indiquant si l'utilisateur est autorisé à télécharger des mises à jour important.
        /// </summary>
        /// <value>Vrai les mises à jour important sont autorisées; sinon, faux.</value>
        [DataMember]
        public bool CanDownloadImportantUpdate { get; set; }

        /// <summary>
        /// Gets or sets une valeur indiquant si l'utilisateur est autorisé à télécharger des mises à jour recommandées.
        /// </summary>
        /// <value>Vrai les mises à jour recommandée sont autorisées; sinon, faux.</value>
        [DataMember]
        public bool CanDownloadRecommendedUpdate { get; set; }

        /// <summary>
        /// Gets or sets id du client.
        /// </summary>
        /// <value>The client identifier.</value>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets les paramètres du serveur de courier électronique.
        /// </summary>
        public MailSettings MailSettings { get; set; }
    }
}
