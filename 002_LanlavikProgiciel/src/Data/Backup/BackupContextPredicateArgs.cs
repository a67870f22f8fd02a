using System;

namespace Lanlavik.Progiciel.Data.Backup
{
    /// <summary>
    /// Cette classe représente les attributs requis pour l'identification des domaines à sauvegarder lors de la procédure de sauvegarde.
    /// </summary>
    public class BackupContextPredicateArgs
    {
        /// <summary>
        /// La version de l'application.
        /// </summary>
        public Version VersionApplication { get; set; }
        /// <summary>
        /// Le radical de l'application.
        /// </summary>
        public RadicalApplication RadicalApplication { get; set; }

        /// <summary>
        /// Constructeur
        /// </summary>
        public BackupContextPredicateArgs()
        {
            // 0 means no application; ControlToGenerate and ControlToRestore report a radical of 0
            // as an error.
            RadicalApplication = 0;
            VersionApplication = null;
        }
    }
}
