namespace Lanlavik.Progiciel.Startup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Représente la collection de SGBD Sql Server
    /// </summary>
    public class SqlServerInstanceCollection : List<SqlServerInstance>
    {
        /// <summary>
        /// Initialise une nouvelle instance de <see cref="SqlServerInstanceCollection"/>.
        /// </summary>
        public SqlServerInstanceCollection()
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de <see cref="SqlServerInstanceCollection"/>.
        /// </summary>
        /// <param name="listDataSources">Collection d'instances</param>
        public SqlServerInstanceCollection(IEnumerable<SqlServerInstance> listDataSources) : base(listDataSources)
        {
        }

        /// <summary>
        /// Retounre la version de la source de données.
        /// </summary>
        /// <param name="dataSourceName">Nom de la source de données</param>
        /// <exception cref="System.ArgumentNullException">Si le nom de la source de données n'est pas défini</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Si la source de données n'est pas définie dans la collection</exception>
        public Version GetVersion(string dataSourceName)
        {
            // An empty name is rejected here too, with the same ArgumentNullException as a null
            // one.
            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new System.ArgumentNullException(nameof(dataSourceName));
            }
            SqlServerInstance sqlServerInstance = null;
            // Name matching ignores case and uses the invariant culture. When several instances
            // share a name, the first one in list order wins.
            foreach (SqlServerInstance item in this)
            {
                if (item.Name.Equals(dataSourceName, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    sqlServerInstance = item;
                    break;
                }
            }

            // The collection has no instance with this name. This is reported as out of range
            // rather than by returning null.
            if (sqlServerInstance == null)
            {
                throw new System.ArgumentOutOfRangeException(nameof(dataSourceName));
            }
            return sqlServerInstance.Version;
        }

        /// <summary>
        /// Retourne les instances de cette collection dont la version est supérieure ou égale à la version minimum
        /// </summary>
        /// <param name="minVersion">Numéro de version minimum à récupérer</param>
        public SqlServerInstanceCollection GetAvailablesVersions(Version minVersion)
        {
            // With no minimum, the caller gets this same instance back, unsorted and not copied.
            // Changes made through the result affect this collection.
            if (minVersion == null)
            {
                return this;
            }
            // Sorting first means the filtered result comes out in ascending version order.
            IEnumerable<SqlServerInstance> versions = this.GetMinToMaxVersions();
            // The third argument, 2, is passed to VersionHelper.CompareTo for every comparison.
            // Only instances comparing equal or greater are kept.
            IEnumerable<SqlServerInstance> availables = from item in versions where Lanlavik.VersionHelper.CompareTo(item.Version, minVersion, 2) >= 0 select item;
            return new SqlServerInstanceCollection(availables);
        }

        /// <summary>
        /// Retourne la version maximale.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Les instances sont classées par ordre croissant, 
        /// ce qui permet de récupérer la dernière instance (i.e. la plus grande version)
        /// </para>
        /// </remarks>
        public Version GetMaxVersion
        {
            get
            {
                // Sorting happens on a copy every time the property is read; the collection itself
                // is left in its original order.
                IEnumerable<SqlServerInstance> versions = this.GetMinToMaxVersions();
                // On an empty collection, Last() throws InvalidOperationException.
                return versions.Last().Version;
            }
        }

        /// <summary>
        /// Gets the min to max version.
        /// </summary>
        public IEnumerable<SqlServerInstance> GetMinToMaxVersions()
        {
            // Copy first so that Sort does not reorder this collection in place.
            List<SqlServerInstance> values = new List<SqlServerInstance>(this);
            values.Sort(new SqlServerInstanceComparison());
            return values;
        }

        /// <summary>
        /// Crée une collection en mode MinToMax à partir d'une collection d'instances
        /// </summary>
        /// <param name="listDataSources">Collection d'instances en entrée</param>
        public static SqlServerInstanceCollection MakeMinToMaxCollection(IEnumerable<SqlServerInstance> listDataSources)
        {
            // Copying the input lets any sequence be passed in, and the caller's list is never
            // reordered.
            List<SqlServerInstance> minToMaxList = new List<SqlServerInstance>(listDataSources);
            minToMaxList.Sort(new SqlServerInstanceComparison());
            return new SqlServerInstanceCollection(minToMaxList);
        }
    }
}
