namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// Identity of a user.
    /// </summary>
    internal interface IIdentity
    {
        /// <summary>
        /// Gets the client id.
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// Gets the user login.
        /// </summary>
        string UserLogin { get; }
    }
}
