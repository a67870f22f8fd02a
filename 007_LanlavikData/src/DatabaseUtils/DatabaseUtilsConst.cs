/*
 * Holds an internal marker string for the database utility code.
 */
namespace Lanlavik.Data.DatabaseUtils
{
    internal static class DatabaseUtilsConst
    {
        internal static readonly string TARGET_VIDE = "<Vide>";
    }
}
