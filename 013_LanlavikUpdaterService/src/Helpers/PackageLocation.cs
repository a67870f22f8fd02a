namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// Where a package description was found.
    /// </summary>
    public enum PackageLocation
    {
        NotFound,
        Server,
        Local
    }
}
