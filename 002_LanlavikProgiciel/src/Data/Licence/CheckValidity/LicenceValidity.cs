namespace Lanlavik.Progiciel.Data.Licence.CheckValidity
{
    /// <summary>
    /// Licence validity
    /// </summary>
    public enum LicenceValidity
    {
        /// <summary>
        /// The licence has never been validated.
        /// </summary>
        None,
        /// <summary>
        /// The licence has been locked during the last runs: read only.
        /// </summary>
        ReadOnly,
        /// <summary>
        /// The current licence has been validate during the last runs: Write read only.
        /// </summary>
        ReadWrite
    }
}
