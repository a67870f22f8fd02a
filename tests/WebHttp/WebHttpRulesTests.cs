/*
 * Unit tests of three rules, run without a host. The first checks how ApiVersionRangeAttribute
 * turns a range of versions in a given namespace into the main API versions mapped or substituted
 * onto them. The second checks that the JWT authentication filter does not reject an action of an
 * anonymous controller. The third checks how a field selection filter on a SerializableEntity
 * behaves on valid and unbalanced input. The version test writes to the shared
 * VersionConfiguration singleton.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Lanlavik.Web.Http.IdentityModel;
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
            // Maps main versions 3.0 and 4.0 to framework version 15.5, so a range covering only
            // 15.5 yields both of them.
            configuration.AddVersionWithToolsMapping("3.0", "15.5");
            configuration.AddVersionWithToolsMapping("4.0", "15.5");

            Assert.Equal(new[] { ApiVersion.Parse("3.0"), ApiVersion.Parse("4.0") }, new ApiVersionRangeAttribute { From = "15.5", To = "15.5", Namespace = Framework }.Versions);
            // No main version is mapped to 15.0; the assertion expects 0.1 for such a range.
            Assert.Equal(new[] { ApiVersion.Parse("0.1") }, new ApiVersionRangeAttribute { To = "15.0", Namespace = Framework }.Versions);
            // A From above To is rejected when Versions is read, not when the attribute is built.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ApiVersionRangeAttribute { From = "16.0", To = "15.0", Namespace = Framework }.Versions);

            // A namespace other than the framework's is translated through its own substitutions.
            configuration.AddVersion("7.0", "Lanlavik.Progiciel.Employees.WebApi");
            // Here main version 5.0 is tied to 7.0 through Substitute rather than through a tools
            // mapping.
            configuration.AddVersion("5.0").Substitute("7.0", "Lanlavik.Progiciel.Employees.WebApi");
            Assert.Equal(new[] { ApiVersion.Parse("5.0") }, new ApiVersionRangeAttribute { From = "7.0", To = "7.0", Namespace = "Lanlavik.Progiciel.Employees.WebApi" }.Versions);
        }

        [AllowAnonymous]
        public class OpenController : ApiController
        {
            public string Get() => "open";
        }

        [Fact]
        public void ActionsOfAControllerMarkedAnonymousPassTheJwtFilterWithoutToken()
        {
            var controller = new HttpControllerDescriptor(new HttpConfiguration(), "Open", typeof(OpenController));
            var action = new ReflectedHttpActionDescriptor(controller, typeof(OpenController).GetMethod("Get"));
            // The null principal means no token is present; a rejection by the filter would show
            // as a non-null ErrorResult.
            var context = new HttpAuthenticationContext(new HttpActionContext(new HttpControllerContext { ControllerDescriptor = controller, Request = new HttpRequestMessage() }, action), null);

            ((IAuthenticationFilter)new JsonWebTokenAuthenticationAttribute()).AuthenticateAsync(context, CancellationToken.None).Wait();

            Assert.Null(context.ErrorResult);
        }

        [Fact]
        public void UnbalancedFieldSelectionThrowsAndFallsBackToAllProperties()
        {
            var sample = new Sample();
            sample.DefineSerialisationFilter("name");
            // Selected names are kept in upper case.
            Assert.Equal(new[] { "NAME" }, sample.SerializableProperties);

            // An opening brace without its closing one throws, and the earlier selection is
            // dropped, so every property is serialized again.
            Assert.Throws<InvalidOperationException>(() => sample.DefineSerialisationFilter("name{code"));
            Assert.Contains("CODE", sample.SerializableProperties);
            Assert.Contains("NAME", sample.SerializableProperties);
        }
    }
}
