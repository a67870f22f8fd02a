/*
 * Kinds of user directory, stored as fixed integer values 0 to 2.
 */
namespace Lanlavik.Progiciel.Data.Authentication
{
    public enum UserDirectoryType
    {
        Custom = 0,

        ActiveDirectory = 1,

        Lanlavik = 2
    }
}
