/*
 * Names three display contexts, Domain, Folder and User, valued zero to two.
 */
namespace Lanlavik.Progiciel.Data.DashBoard
{
    public enum DisplayContext
    {
        Domain,
        Folder,
        User
    }
}
