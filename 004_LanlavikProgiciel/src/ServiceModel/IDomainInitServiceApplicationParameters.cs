/*
 * Declares what an application supplies to create and seed its database: a creation mode, methods
 * that take a creation context and return SQL requests, reference files or a code-based
 * initialization result, and property forms of the requests and files that take no context.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.Progiciel.ServiceModel
{
	public interface IDomainInitServiceApplicationParameters
	{
        DataBaseCreationMode ApplicationDataBaseCreationMode { get; }
        BusinessResult GetDataBaseInitializationByCode(DataBaseCreationContext dbCreationContext, string dataSource, string logicalDataBaseName);
        System.Collections.Generic.IEnumerable<string> GetDataBaseInitializationSqlRequests(DataBaseCreationContext dbCreationContext);
        DataBaseFiles GetApplicationDataBaseReferenceFiles(DataBaseCreationContext dbCreationContext);
        System.Collections.Generic.IEnumerable<string> DataBaseInitializationSqlRequests { get; }
        DataBaseFiles ApplicationDataBaseReferenceFiles { get; }


    }
}
