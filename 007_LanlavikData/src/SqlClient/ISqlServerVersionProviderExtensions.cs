namespace Lanlavik.Data.SqlClient
{
    using System;
    using System.Data.SqlClient;

    /// <summary>
    /// Classe d'extension pour les interfaces de fournisseur et de cache du numéro de version de SqlServer.
    /// </summary>
    internal static class ISqlServerVersionProviderExtensions
    {
        /// <summary>
        /// Retourne le numéro de la version de SqlServer du serveur.
        /// </summary>
        /// <param name="instance">Référence à l'instance.</param>
        /// <param name="dataSource">Nom ou l'adresse réseau du serveur.</param>
        /// <returns>Le numéro de la version de SqlServer du serveur.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="instance"/> est null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="dataSource"/> est null ou vide.</exception>
        public static Version GetSqlServerVersion(this ISqlServerVersionProvider instance, string dataSource)
        {
            // Calls the interface member, which the cache implements explicitly and so cannot be
            // reached through the class type. Instance members take precedence over this
            // extension, so the call does not recurse.
            return instance.GetSqlServerVersion(dataSource);
        }

        /// <summary>
        /// Supprime les données mises en cache du serveur.
        /// </summary>
        /// <param name="instance">Référence à l'instance.</param>
        /// <param name="dataSource">Nom ou l'adresse réseau du serveur.</param>
        /// <exception cref="ArgumentNullException"><paramref name="instance"/> est null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="dataSource"/> est null ou vide.</exception>
        public static void Remove(this ISqlServerVersionCache instance, string dataSource)
        {
            // Forwards to the explicit ISqlServerVersionCache.Remove implementation in the same
            // way.
            instance.Remove(dataSource);
        }
    }
}
