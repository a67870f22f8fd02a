namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    /// <summary>
    /// Values are stored as numbers, so they must not be renumbered.
    /// </summary>
    public enum InstallationState
    {
        Incompatible = 0,
        ReadyToInstall = 1,
        Installed = 2,
        InstallInError = 3,
        Obselete = 4,
    }
}
