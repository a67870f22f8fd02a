using System;

namespace Lanlavik.Progiciel.Data
{
    /// <summary>
    /// Connection à une base de données en utilisant les informations d'accès
    /// stockées en registre.
    /// </summary>
    public class Connect : Lanlavik.Data.ConnectBase
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>.
        /// </summary>
        public Connect()
            : base()
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant le type de connexion spécifié.
        /// </summary>
        /// <param name="connectionType">Type de connexion</param>
        public Connect(Lanlavik.Data.ConnectionType connectionType)
            : base(connectionType)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant la base de données spécifiée.
        /// </summary>
        /// <param name="baseName">Nom de la base de données</param>
        public Connect(String baseName)
            : base(baseName)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant le type de connexion spécifié.
        /// </summary>
        /// <param name="baseName">Nom de la base de données</param>
        /// <param name="connectionType">Type de connexion</param>
        public Connect(String baseName, Lanlavik.Data.ConnectionType connectionType)
            : base(baseName, connectionType)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant le type de connexion spécifié.
        /// </summary>
        /// <param name="dataSource">Nom de l'instance</param>
        /// <param name="baseName">Nom de la base de données</param>
        /// <param name="connectionType">Type de connexion</param>
        public Connect(string dataSource, String baseName, Lanlavik.Data.ConnectionType connectionType)
            : base(dataSource, baseName, connectionType)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant les informations d'accès spécifiées.
        /// </summary>
        /// <param name="dataSource">Nom de l'instance</param>
        /// <param name="baseName">Nom de la base de données</param>
        /// <param name="loginName">Nom de l'utilisateur</param>
        /// <param name="passWord">Mot de passe de l'utilisateur</param>
        internal Connect(string dataSource, String baseName, String loginName, String passWord)
            : base(dataSource, baseName, loginName, passWord, Lanlavik.Data.ConnectionType.Default)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant le type de connexion spécifié.
        /// </summary>
        /// <param name="dataSource">Nom de l'instance</param>
        /// <param name="baseName">Nom de la base de données</param>
        /// <param name="loginName">Nom de l'utilisateur</param>
        /// <param name="passWord">Mot de passe de l'utilisateur</param>
        /// <param name="connectionType">Type de connexion</param>
        internal Connect(string dataSource, String baseName, String loginName, String passWord, Lanlavik.Data.ConnectionType connectionType)
            : base(dataSource, baseName, loginName, passWord, connectionType)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant la chaîne de connexion spécifiée.
        /// </summary>
        /// <param name="connectionString">Chaîne de connexion.</param>
        /// <param name="dummy">Un objet de type <see cref="object"/> utilisé seulement 
        /// pour avoir une signature du constructeur différente du appelant.</param>
        internal Connect(string connectionString, object dummy)
            : base(connectionString, dummy)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="Connect"/>
        /// en utilisant le type de connexion spécifié.
        /// </summary>
        /// <param name="connectionType">Type de connexion</param>
        /// <param name="connectionString">Chaîne de connexion.</param>
        internal Connect(Lanlavik.Data.ConnectionType connectionType, string connectionString)
            : base(connectionType, connectionString)
        { }

        /// <summary>
        /// Créer et ouvre un objet <see cref="Connect"/> en utilisant les informations d'accès
        /// stockées en registre.
        /// </summary>
        /// <returns>Un objet <see cref="Connect"/>.</returns>
        public static Connect OpenNew()
        {
            // The caller owns the returned connection and must close or dispose it; if Open
            // throws, the new instance is not returned.
            Connect conn = new Connect();
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Créer un objet <see cref="Connect"/>.
        /// </summary>
        /// <param name="connectionString">Chaîne de connexion.</param>
        /// <returns>Un objet <see cref="Connect"/>.</returns>
        public static Connect Create(string connectionString)
        {
            // The null cast to object selects the (string, object) constructor, so the string is
            // treated as a full connection string rather than a database name.
            return new Connect(connectionString, (object)null);
        }
    }
}
