namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Resultat of AfterDomainIsSelected.
    /// </summary>
    public enum AfterDomainIsSelectedResult
    {
        /// <summary>
        /// Error during AfterSelectedDomain.
        /// </summary>
        Error,

        /// <summary>
        /// Cancel of AfterSelectedDomain.
        /// </summary>
        Cancel,

        /// <summary>
        /// Nothing to do after AfterSelectedDomain.
        /// </summary>
        None = 3,

        /// <summary>
        /// Restart Of The Application.
        /// </summary>
        Restart,

        /// <summary>
        /// Restart Of The Application, with conversion of the domain.
        /// </summary>
        RestartWithConversion
    }
}
