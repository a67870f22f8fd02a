using System.Data;
namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe de conversion d'un type vers un autre.
    /// </summary>
    internal static class CommandBehaviorConverter
    {
        /// <summary>
        /// Convertit une valeur de l'enum de la couche Dao vers l'enum SqlClient (Framework .NET) équivalente
        /// </summary>
        /// <param name="dataAccessCommandBehavior">Valeur de l'érnum de la couche Dao</param>
        /// <returns>Valeur de l'érnum du Framework .NET</returns>
        internal static CommandBehavior Convert(this DataAccessCommandBehaviors dataAccessCommandBehavior)
        {
            // Casts by numeric value, so each DataAccessCommandBehaviors member must keep the same
            // value as its CommandBehavior counterpart.
            return ((CommandBehavior)dataAccessCommandBehavior);
        }
    }
}
