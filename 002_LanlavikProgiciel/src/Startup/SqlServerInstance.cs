using System;
using System.Collections;

namespace Lanlavik.Progiciel.Startup
{
    /// <summary>
    /// Instance de SQLServer
    /// </summary>
    public class SqlServerInstance
    {
        /// <summary>
        /// Tableau de correspondance de la version et du produit commercial
        /// </summary>
        private static readonly Hashtable _versionsReference = new Hashtable {
            {"10.5", "2008 R2"},
            {"13.0", "2016"}
        };

        /// <summary>
        /// Correspondance version/produit commercial
        /// </summary>
        /// <remarks>
        /// http://support.microsoft.com/kb/321185
        /// Dans ce lien, on attendrait plutôt que les Build Number (CurrentVersion dans la base) soient relatifs au produit commercial
        /// Timide remarque, mais Hashtable non valide pour SQL server 2000 Evaluation ou Enterprise 64 bits : 8.00.194
        /// </remarks>
        public static Hashtable VersionsReference
        {
            // The keys are the first four characters of ProductVersion. The returned table is the
            // shared static instance.
            get { return _versionsReference; }
        }

        /// <summary>
        /// Nom de l'instance SQLServer (nom complet : NomPC ou NomPC\InstanceName)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Version (chaîne de caractères)
        /// </summary>
        public string ProductVersion
        {
            get { return (Version == null) ? string.Empty : Version.ToString(); }
            // new Version throws on null or malformed text, and on a single number such as 13,
            // since it needs at least major and minor.
            set { Version = new Version(value); }
        }

        /// <summary>
        /// Version commerciale (chaîne de caractères)
        /// </summary>
        public string CommercialVersion
        {
            get
            {
                // Text shorter than four characters cannot form a lookup key.
                if (String.IsNullOrEmpty(ProductVersion) || (ProductVersion.Length < 4))
                {
                    return string.Empty;
                }

                // For example, 10.50.1600.1 gives 10.5 and maps to 2008 R2, while 13.0.1601.5
                // gives 13.0 and maps to 2016. Unlisted prefixes return an empty string.
                return (VersionsReference[ProductVersion.Substring(0, 4)] as string) ?? string.Empty;
            }
        }

        /// <summary>
        /// Descriptif
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // When the version is unknown, the text reads Name (Version: ) with nothing after the
            // colon.
            return Name + " (Version: " + CommercialVersion + ")";
        }
    }
}
