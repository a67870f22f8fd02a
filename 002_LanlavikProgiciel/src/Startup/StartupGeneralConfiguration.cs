/*
 * Groups the settings returned at startup: the application domains, authentication special cases,
 * server configuration, user directory information and an array of old SQL Server instance names.
 * Every property is a DataMember, so all of them go through data contract serialisation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Startup
{
    [DataContract]
    public class StartupGeneralConfiguration
    {
        [DataMember]
        public IEnumerable<DomainContextInformation> ApplicationDomainsList { get; set; }

        [DataMember]
        public AuthenticationSpecificCases AuthenticationSpecificCasesInfo { get; set; }

        [DataMember]
        public ServerConfiguration ServerConfiguration { get; set; }

        [DataMember]
        public UserDirectoryInfo UserDirectoryInfo { get; set; }

        [DataMember]
        public string[] OldSqlServerInstances { get; set; }
    }
}
