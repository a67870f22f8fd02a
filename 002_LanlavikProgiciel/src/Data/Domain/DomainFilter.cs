using System;
using System.Runtime.Serialization;
using Lanlavik.Progiciel.Data.Backup;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Critères de filtre sur la liste des domaines à charger
    /// </summary>
    [DataContract]
    //NB dataMember renommé volontairement pour compatibilité avec version 11.23 et <
    [KnownType(typeof(Version))]
    public class DomainFilter
    {
        /// <summary>
        /// Wire names differ from the field names so older peers keep matching; renaming any Name
        /// value breaks that compatibility.
        /// </summary>
        [DataMember(Name = "RadAppli")]
        private readonly RadicalApplication _radicalApplication;
         
        [DataMember(Name = "VersionAppli")]
        private readonly Version _versionApplication;

        [DataMember(Name = "ClientIdentity")]
        private readonly string _clientIdentity;

        /// <summary>
        /// Internal and not readonly, unlike the first three fields, so code in this assembly can
        /// still change the domain, label and SQL version after construction.
        /// </summary>
        [DataMember(Name = "IdDomain")]
        internal int _idDomain;

        [DataMember(Name = "DatasetLabel")]
        internal string _datasetLabel;

        [DataMember(Name = "MaxVersionSqlServer")]
        internal Version _maxVersionSqlServer;

        /// <summary>
        /// Radical de l'application
        /// </summary>
        public RadicalApplication RadicalApplication
        {
            get
            {
                return _radicalApplication;
            }
        }

        /// <summary>
        /// Version de l'application
        /// </summary>
        public Version VersionApplication
        {
            get
            {
                return _versionApplication;
            }
        }

        /// <summary>
        /// Identifiant du progiciel installé chez le client
        /// </summary>
        public string ClientIdentity
        {
            get
            {
                return _clientIdentity;
            }
        }

        /// <summary>
        /// Id du domaine
        /// </summary>
        public int IdDomain
        {
            get
            {
                return _idDomain;
            }
        }

        /// <summary>
        /// Libellé du jeu de données
        /// </summary>
        public string DatasetLabel
        {
            get
            {
                return _datasetLabel;
            }
        }

        /// <summary>
        /// La version de Sql Server la plus haute
        /// </summary>
        public Version MaxVersionSqlServer
        {
            get
            {
                return _maxVersionSqlServer;
            }
        }

        /// <summary>
        /// Constructeur par défaut du filtre.
        /// Le domaine est vide, ainsi que le jeu de données et la version de Sql Server.
        /// </summary>
        /// <param name="radicalApplication">Radical de l'aplication</param>
        /// <param name="versionApplication">Version de l'application</param>
        /// <param name="clientIdentity">Identification du client</param>
        public DomainFilter(RadicalApplication radicalApplication, Version versionApplication, string clientIdentity)
            : this(radicalApplication, versionApplication, clientIdentity, Int32.MinValue, null, null)
        {
        }

        /// <summary>
        /// Constructeur du filtre par domain.
        /// </summary>
        /// <param name="radicalApplication"></param>
        /// <param name="versionApplication"></param>
        /// <param name="clientIdentity"></param>
        public DomainFilter(RadicalApplication radicalApplication, Version versionApplication, string clientIdentity, int idDomain)
            : this(radicalApplication, versionApplication, clientIdentity, idDomain, null, null)
        {
        }

        /// <summary>
        /// Constructeur du filtre par domain.
        /// </summary>
        /// <param name="radicalApplication"></param>
        /// <param name="versionApplication"></param>
        /// <param name="clientIdentity"></param>
        public DomainFilter(RadicalApplication radicalApplication, Version versionApplication, string clientIdentity, int idDomain, string datasetLabel)
            : this(radicalApplication, versionApplication, clientIdentity, idDomain, datasetLabel, null)
        {
        }

        /// <summary>
        /// Constructeur du filtre avec la version de Microsoft SQL Server.
        /// </summary>
        /// <param name="radicalApplication">Radical de l'aplication</param>
        /// <param name="versionApplication">Version de l'application</param>
        /// <param name="clientIdentity">Identification du client</param>
        /// <param name="maxVersionSqlServer">La version de Sql Server la plus haute</param>
        public DomainFilter(RadicalApplication radicalApplication, Version versionApplication, string clientIdentity, int idDomain, string datasetLabel, Version maxVersionSqlServer)
        {
            // Every constructor leads here or copies the same six fields, so a new field must be
            // set in both places.
            _radicalApplication = radicalApplication;
            _versionApplication = versionApplication;
            _clientIdentity = clientIdentity;
            _idDomain = idDomain;
            _datasetLabel = datasetLabel;
            _maxVersionSqlServer = maxVersionSqlServer;
        }

        /// <summary>
        /// Constructeur du filtre à partir de la description d'une sauvegarde
        /// </summary>
        /// <param name="description">la description d'une sauvegarde</param>
        public DomainFilter(BackupDescription description)
        {
            // A null description throws here; the backup's BaseLabel becomes the dataset label.
            _radicalApplication = description.RadicalApplication;
            _versionApplication = description.VersionApplication;
            _clientIdentity = description.ClientIdentity;
            _idDomain = description.IdDomain;
            _datasetLabel = description.BaseLabel;
            _maxVersionSqlServer = description.VersionSqlServer;
        }
    }
}
