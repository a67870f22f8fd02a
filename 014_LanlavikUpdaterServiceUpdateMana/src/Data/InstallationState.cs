/*
 * State of each TargetedInstallation, numbered explicitly from zero to nine.
 */
namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    public enum InstallationState
    {
        Incompatible = 0,
        ReadyToInstall = 1,
        Installed = 2,
        InstallInError = 3,
        Obselete = 4,
        Failed = 5,
        Installing = 6,
        Unknown = 7,
        Different = 8,
        IsProcessingAnalyzing = 9,
    }
}
