using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Lanlavik;
using Lanlavik.Data;
using Lanlavik.Data.Package;
using Lanlavik.Progiciel.Data.Backup;
using Lanlavik.Progiciel.Data.Domain;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>J28: backup descriptions and filters, as Data's backup finds them by type name.</summary>
    public class BackupDescriptionTests
    {
        [Fact]
        public void DataLoadsTheDescriptionAndFilterByNameAndTheFilterWarnsOnAnotherDomain()
        {
            Type descriptionType = ContainerRootDescription.GetKnownTypes().Single(t => t.Name == "BackupDescription");
            Type filterType = PackageFilter.KnownTypes().Single(t => t.Name == "BackupFilter");

            var domainFilter = new DomainFilter(RadicalApplication.IW, new Version(5, 2, 10), "C42", 7, "Main", new Version(13, 0));
            var description = (BackupDescription)Activator.CreateInstance(descriptionType, domainFilter, BackupTriggerType.User, BackupContentType.Domain);
            description.VersionSqlServer = new Version(12, 0);

            var serializer = new DataContractSerializer(typeof(ContainerRootDescription), ContainerRootDescription.GetKnownTypes());
            var stream = new MemoryStream();
            serializer.WriteObject(stream, description);
            stream.Position = 0;
            var read = (BackupDescription)serializer.ReadObject(stream);
            Assert.Equal(RadicalApplication.IW, read.RadicalApplication);
            Assert.Equal(7, read.IdDomain);
            Assert.Equal("C42", read.ClientIdentity);

            var filter = (BackupFilter)Activator.CreateInstance(filterType);
            filter.DomainFilter = domainFilter;
            BusinessResult same = filter.PassFilter(read);
            Assert.True(same.IsSuccess);
            Assert.Empty(same.Violations);

            var other = new BackupDescription(new DomainFilter(RadicalApplication.IW, new Version(5, 3), "C42", 8, "Main"), BackupTriggerType.User, BackupContentType.Domain);
            other.VersionSqlServer = new Version(14, 0);
            Assert.Equal(3, filter.PassFilter(other).Violations.Count);
        }
    }
}
