using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// Modes for UserDirectory creation (list of available encrypt and hash algorithms)
    /// </summary>
    public enum UsersManagementMode
    {
        /// <summary>
        /// Creation
        /// </summary>
        Creation,

        /// <summary>
        /// Migration
        /// </summary>
        Migration,
    }
}
