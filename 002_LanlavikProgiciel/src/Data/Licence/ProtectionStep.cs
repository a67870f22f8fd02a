namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Connection level to be used during the protection steps.
    /// Direct: Always.
    /// DownloadWhileLocked: Connection is mandatory only if the application is locked.
    /// DownloadWhilePossibleOrLocked: Connection is high recommended
    /// </summary>
    public enum ProtectionStep
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Here the protection just try to know if it is neccesary to connect to the external login.
        /// </summary>
        CheckingActivationRequired = 1,
        /// <summary>
        /// Steps run in numeric order from 0; Undefined is the default before any step is set.
        /// </summary>
        Activating = 2,
        Checking = 3,
    }
}
