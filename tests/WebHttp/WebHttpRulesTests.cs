using System;
using System.Linq;
using Lanlavik.Web.Http.Serialization;
using Lanlavik.Web.Http.Versioning;
using Microsoft.Web.Http;
using Xunit;

namespace Backend.Tests.WebHttp
{
    public class WebHttpRulesTests
    {
        private const string Framework = "Lanlavik.Progiciel.Web.Http.WebApiApplication.Framework";

        private class Sample : SerializableEntity
        {
            public string Name { get; set; }
            public string Code { get; set; }
        }

        [Fact]
        public void VersionRangesOfTheFrameworkNamespaceAreTranslatedIntoMainVersions()
        {
            VersionConfiguration configuration = VersionConfiguration.Instance;
            configuration.AddVersion("15.0", Framework);
            configuration.AddVersion("15.5", Framework);
            configuration.AddVersion("16.0", Framework);
            configuration.AddVersionWithToolsMapping("3.0", "15.5");
            configuration.AddVersionWithToolsMapping("4.0", "15.5");

            Assert.Equal(new[] { ApiVersion.Parse("3.0"), ApiVersion.Parse("4.0") }, new ApiVersionRangeAttribute { From = "15.5", To = "15.5", Namespace = Framework }.Versions);
            Assert.Equal(new[] { ApiVersion.Parse("0.1") }, new ApiVersionRangeAttribute { To = "15.0", Namespace = Framework }.Versions);
            Assert.Throws<ArgumentOutOfRangeException>(() => new ApiVersionRangeAttribute { From = "16.0", To = "15.0", Namespace = Framework }.Versions);
        }

        [Fact]
        public void UnbalancedFieldSelectionThrowsAndFallsBackToAllProperties()
        {
            var sample = new Sample();
            sample.DefineSerialisationFilter("name");
            Assert.Equal(new[] { "NAME" }, sample.SerializableProperties);

            Assert.Throws<InvalidOperationException>(() => sample.DefineSerialisationFilter("name{code"));
            Assert.Contains("CODE", sample.SerializableProperties);
            Assert.Contains("NAME", sample.SerializableProperties);
        }
    }
}
