using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Représente la localisation d'un fichier de sauvegarde localisé par un 'Path'
    /// </summary>
    [DataContract]
    [KnownType(typeof(BackupLocationDescriptionBase))]
    public class BackupLocationDescriptionPath : BackupLocationDescriptionBase
    {
        /// <summary>
        /// Reprèsente le nom de l'ordinateur courant
        /// </summary>
        public const String CurrentComputer = ".";

        /// <summary>
        /// Représente le nom de l'hote visant le système courant
        /// </summary>
        public const String LocalHostComputer = "localhost";

        /// <summary>
        /// Nom de la machine  
        /// </summary>
        [DataMember(Name = "ComputerName")]
        private String _computerName;

        /// <summary>
        /// Chemin virtuel
        /// </summary>
        [DataMember(Name = "Path")]
        private readonly String _path;

        /// <summary>
        /// Nom de la machine  
        /// </summary>
        public String ComputerName
        {
            get { return _computerName; }
            internal set { _computerName = value; }
        }

        /// <summary>
        /// Chemin virtuel
        /// </summary>
        public String Path { get { return _path; } }

        /// <summary>
        /// Indique si la localisation du fichier est toujours disponible (par exemple pour des fichiers en dyn server qui ne serai plus dispo)        
        /// </summary>
        internal override Boolean IsAvailable() { return !String.IsNullOrEmpty(_path); }

        /// <summary>
        /// Indique si la localisation se situe sur l'ordinateur courant
        /// </summary>
        /// <returns>true si la localisation est sur l'ordinateur courant (localhost, '.' ou 'nom de l'ordinateur'), false sinon</returns>
        public Boolean IsForThisComputer()
        {
            // Throws if ComputerName is null. The machine name, "." and "localhost" all match,
            // ignoring case.
            return ComputerName.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase)
                || ComputerName.Equals(CurrentComputer, StringComparison.InvariantCultureIgnoreCase)
                || ComputerName.Equals(LocalHostComputer, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="label">Chemin virtuel</param>
        /// <param name="computerName">Nom de la machine</param>
        /// <param name="path">virtuel</param>
        public BackupLocationDescriptionPath(String label, String computerName, String path)
            : base(label)
        {
            _computerName = computerName;
            _path = path;
        }
    }
}
