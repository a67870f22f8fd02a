namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Resultat of AfterDomainStarted.
    /// </summary>
    public enum StartedResult
    {
        /// <summary>
        /// Error during AfterDomainStarted.
        /// </summary>
        Error,

        /// <summary>
        /// Cancel of AfterDomainStarted.
        /// </summary>
        Cancel,

        /// <summary>
        /// InitializeDomain.
        /// </summary>
        InitializeDomainRequired,

        /// <summary>
        /// Nothing to do after AfterDomainStarted.
        /// </summary>
        None
    }
}
