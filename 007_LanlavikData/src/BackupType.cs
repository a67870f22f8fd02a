namespace Lanlavik.Data
{
    /// <summary>
    /// Mode de sauvegarde d'un objet éditable pour pouvoir annuler ses modifications.
    /// </summary>
    public enum BackupType
    {
        /// <summary>Sauvegarde progressive par mementos.</summary>
        Progressive,
        /// <summary>Sauvegarde par clone complet de l'objet.</summary>
        ObjectClone,
    }
}
