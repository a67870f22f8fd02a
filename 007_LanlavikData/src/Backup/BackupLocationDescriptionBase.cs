using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Représente la localisation d'un fichier de sauvegarde
    /// </summary>
    [DataContract]
    public class BackupLocationDescriptionBase
    {
        /// <summary>
        /// Chemin virtuel de la localisation
        /// </summary>
        [DataMember(Name = "Label")]
        private readonly String _label;

        /// <summary>
        /// Chemin virtuel de la localisation
        /// </summary>
        public String Label { get { return _label; } }

        /// <summary>
        /// Indique si la localisation du fichier est toujours disponible (par exemple pour des fichiers en dyn server qui ne serai plus dispo)        
        /// </summary>
        internal virtual Boolean IsAvailable() { return false; }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="label">chemin virtuel de la localisation</param>
        public BackupLocationDescriptionBase(String label)
        {
            _label = label;
        }
    }
}
