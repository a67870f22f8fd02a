using Lanlavik.Progiciel.Data.Licence.CheckVolumes;
using Lanlavik.Progiciel.Configuration;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.About
{
    /// <summary>
    /// Informations sur une application.
    /// </summary>
    public class AboutInformation
    {
        /// <summary>
        /// Nom de l'image à afficher en haut à droite de la fenêtre des informations.
        /// </summary>
        public string ApplicationImageName
        {
            // Defaults to "IconeCleMolette" when not set.
            get { return _applicationImageName; }
            set { _applicationImageName = value; }
        }

        /// <summary>
        /// Version de l'application.
        /// </summary>
        public string ApplicationVersion
        {
            // Only code in this assembly can set the version.
            get;
            internal set;
        }

        /// <summary>
        /// Révision complémentaire de l'application.
        /// </summary>
        public int ApplicationRevision
        {
            get;
            internal set;
        }

        /// <summary>
        /// Identifiant de l'utilisateur courant.
        /// </summary>
        public string UserLogOn
        {
            // Starts as an empty string, not null.
            get { return _userLogOn; }
            set { _userLogOn = value; }
        }

        /// <summary>
        /// Activités ayant permis le calcul des licences.
        /// </summary>
        public Collection<string> Activities
        {
            // The collections below are created once and have no setter; callers fill them in
            // place.
            get { return _activities; }
        }

        /// <summary>
        /// Modules mis à disposition dans l'application.
        /// </summary>
        public Collection<string> Modules
        {
            get { return _modules; }
        }

        /// <summary>
        /// Copyright(s) à afficher (Microsoft par exemple).
        /// </summary>
        public Collection<string> Copyrights
        {
            get { return _copyrights; }
        }

        /// <summary>
        /// Volumétries installées dans l'application.
        /// </summary>
        public UsedVolumeCollection Volumetries
        {
            get { return _volumetries; }
        }

        /// <summary>
        /// Information supplémentaires à afficher dans la fenêtre des informations.
        /// </summary>
        public Collection<ApplicationInformationElement> ApplicationAdditionalInformation
        {
            get { return _applicationAdditionalInformation; }
        }

        /// <summary>
        /// Mode démo
        /// </summary>
        public bool IsDemoServicesUsed
        {
            get
            {
                // Read from RuntimeEnvironmentHelper on each access; nothing is stored in this
                // object.
                return RuntimeEnvironmentHelper.IsTestEnvironment;
            }
        }

        private string _applicationImageName = "IconeCleMolette";
        private string _userLogOn = string.Empty;
        private readonly Collection<string> _activities = new Collection<string>();
        private readonly Collection<string> _modules = new Collection<string>();
        private readonly Collection<string> _copyrights = new Collection<string>();
        private readonly UsedVolumeCollection _volumetries = new UsedVolumeCollection();
        private readonly Collection<ApplicationInformationElement> _applicationAdditionalInformation = new Collection<ApplicationInformationElement>();
    }
}
