namespace Lanlavik.Progiciel.Data.Domain
{
    
    /// <summary>
    /// Numeric values are given explicitly; keep them stable if they are stored or compared as
    /// numbers.
    /// </summary>
    public enum DatabaseStatus
    {
        /// <summary>
        /// Database upgraded
        /// </summary>
        Upgraded = 0,

        /// <summary>
        /// Database upgradable
        /// </summary>
        Upgradable = 1,

        /// <summary>
        /// La base de données n'est pas exploitable, la nature de sa version est indéterminée.
        /// </summary>
        Undefined = 2,

        /// <summary>
        /// La base de données possède une version ultérieure à celle de l'application.
        /// </summary>
        OverVersion = 3,

        /// <summary>
        /// La base de données possède une version antérieure à celle de l'application.
        /// </summary>
        UnderVersion = 4
    }

    /// <summary>
    /// Creation modes with explicit numeric values; keep them stable.
    /// </summary>
    public enum DataBaseCreationMode
    {
        FromScript = 0,

        FromFiles = 1,

        FromCode = 2,
        TopoBase = 3
    }

    /// <summary>
    /// Enum des fournisseurs de DomainLocation.
    /// </summary>
    public enum DomainLocationSearchProviderType
    {
        /// <summary>
        /// L'étude est effectué en interne en fonction des données de contexte du UserDirectory
        /// et d'une requête SQL écrite en interne aux SearchParameters.
        /// </summary>
        SearchWithInternalRequestSql = 0,

        /// <summary>
        /// L'étude est effectué en interne en fonction des données de contexte du UserDirectory
        /// et de paramètres de la proc que l'on souhaite executer pour obtenir les droits d'accès.
        /// </summary>
        SearchWithPartialProcSto = 1,

        /// <summary>
        /// L'étude est effectué d'abord en interne en fonction des données de contexte du UserDirectory
        /// et de paramètres de la proc que l'on souhaite executée (comme avec la méthode SearchWithPartialProcSto) pour obtenir les droits d'accès.
        /// Puis en fonction du résultat la méthode (se charge de rappeler la méthode Search du DomainProvider du UserDirectory (en la surchargeant)
        /// avec une requête SQL spécifique).
        /// </summary>
        SearchWithFullProcSto = 2
    }
}
