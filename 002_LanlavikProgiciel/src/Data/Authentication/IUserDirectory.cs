using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// User directory.
    /// </summary>
    public interface IUserDirectory
    {
        /// <summary>
        /// Authenticates a user.
        /// </summary>
        /// <param name="login">The login.</param>
        /// <param name="password">The password.</param>
        BusinessResult AuthenticateUser(string login, string password);
    }
}
