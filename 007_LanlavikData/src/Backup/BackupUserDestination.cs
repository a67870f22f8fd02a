namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Destinataire d'une sauvegarde.
    /// </summary>
    // ---------------------------------
    // ! ATTENTION ! Pas d'EnumValueDescriptionAttribute : constante interne.
    // ---------------------------------
    public enum BackupUserDestination
    {
        /// <summary>
        /// Code de destination réservé aux clients Lanlavik : réception et envoie des sauvegardes
        /// par et à destination d'Lanlavik uniquement.
        /// </summary>
        Client = 0,
        /// <summary>
        /// Code de destination réservé aux postes cd Lanlavik en charge de l'assistance téléphonique
        /// ou de la télémaintenance.
        /// </summary>
        Supports = 1,
        /// <summary>
        /// Destination locale (même valeur que <see cref="Client"/>).
        /// </summary>
        Local = Client,
    }
}
