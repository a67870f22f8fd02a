namespace Lanlavik.Progiciel.Windows.Deployment
{
    /// <summary>
    /// When to call configured launch method.
    /// </summary>
    public enum LaunchTiming
    {
        /// <summary>
        /// Call at the start of installation.
        /// </summary>
        Start,
        /// <summary>
        /// Execute at beginning of install, after launcher terminated.
        /// </summary>
        Execution,
        /// <summary>
        /// Execute at end of install.
        /// </summary>
        Close
    }
}
