using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Parameters to initialize and check data bases of domain.
    /// </summary>
    public class DomainInitServiceApplicationParameters : IDomainInitServiceApplicationParameters
    {
        /// <summary>
        /// Gets the strategy of the database creation.
        /// </summary>
        public virtual DataBaseCreationMode ApplicationDataBaseCreationMode => DataBaseCreationMode.TopoBase;
        
        /// <summary>
        /// Gets the Business result of Initialize all data bases of a domain.
        /// </summary>
        /// <param name="dbCreationContext"><see cref="DataBaseCreationContext"/> used to create domain database.</param>
        /// <param name="dataSource">The datasource name on which the database will be created.</param>
        /// <param name="logicalDataBaseName">The logical database name without radical.</param>
        /// <returns>a <see cref="BusinessResult"/> where extended description contains a list of string of sql requests.</returns>
        public virtual BusinessResult GetDataBaseInitializationByCode(DataBaseCreationContext dbCreationContext, string dataSource, string logicalDataBaseName) => throw new System.NotImplementedException();

        /// <summary>
        /// Gets the SQL requests of initialize all data bases of a domain.
        /// </summary>
        /// <param name="dbCreationContext"><see cref="DataBaseCreationContext"/> used to create domain database.</param>
        /// <returns>List of sql requests.</returns>
        public virtual IEnumerable<string> GetDataBaseInitializationSqlRequests(DataBaseCreationContext dbCreationContext) => DataBaseInitializationSqlRequests;

        /// <summary>
        /// Gets the reference files of the database creation.
        /// </summary>
        /// <param name="dbCreationContext">The database creation context.</param>
        /// <returns><see cref="DataBaseFiles"/> if exist and settings are defined, <value>null</value> otherwise.</returns>
        public virtual DataBaseFiles GetApplicationDataBaseReferenceFiles(DataBaseCreationContext dbCreationContext) => ApplicationDataBaseReferenceFiles;

        /// <summary>
        /// Gets the SQL requests in order to initialize a domain.
        /// </summary>
        public virtual IEnumerable<string> DataBaseInitializationSqlRequests => null;

        /// <summary>
        /// Gets the reference files of the database creation.
        /// </summary>
        public virtual DataBaseFiles ApplicationDataBaseReferenceFiles => default(DataBaseFiles);
    }
}
