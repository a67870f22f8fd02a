/*
 * Download progress states; Json.NET writes these explicit numbers for them by default.
 */
namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    public enum DownloadState
    {
        Downloading = 0,
        DownloadInError = 1,
        Downloaded = 2,
        Completed = 3,
        Pending = 4,
        Error = 5,
        ToDownloadAgain_DueToBadResult = 6,
        ShouldBeReady = 7,
    }
}
