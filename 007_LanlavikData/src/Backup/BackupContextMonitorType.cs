namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Etat sauvegarde-restauration.
    /// </summary>
    public enum BackupContextMonitorType
    {
        /// <summary>
        /// Génération de la sauvegarde.
        /// </summary>
        Generate = 0,
        /// <summary>
        /// Restauration de la sauvegarde.
        /// </summary>
        Restore = 1,
    }
}
