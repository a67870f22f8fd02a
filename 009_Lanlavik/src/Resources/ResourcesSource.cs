namespace Lanlavik.Resources
{
    /// <summary>
    /// Where the localized text of a described value is looked up.
    /// </summary>
    public enum ResourcesSource
    {
        IWResources = 0,
        Framework = 1,
        ApplicationResources = 2,
    }
}
