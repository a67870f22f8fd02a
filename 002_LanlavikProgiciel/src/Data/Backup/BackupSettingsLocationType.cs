namespace Lanlavik.Progiciel.Data.Backup
{
    /// <summary>
    /// Backup configuration localisation type.
    /// </summary>
    public enum BackupSettingsLocationType
    {
        /// <summary>
        /// Server localisation.
        /// </summary>
        Server,
        /// <summary>
        /// User localisation.
        /// </summary>
        User,
        /// <summary>
        /// Domain localisation.
        /// </summary>
        EndDomain
    }
}
