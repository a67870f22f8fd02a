/*
 * Defines the example web application that the tests load. The application registers API version
 * 1.0 when it is constructed. The entity classes give the shape of the payload. The controller
 * builds a fixed Person in memory, can narrow its serialized properties from the fields query
 * value, and wraps it in a business result. Delete returns an empty business result and, since it
 * lacks AllowAnonymous, depends on bearer authentication.
 */
using System.Collections.Generic;
using System.Web.Http;
using Lanlavik.Data;
using Lanlavik.Web.Http;
using Lanlavik.Web.Http.Controllers;
using Lanlavik.Web.Http.Serialization;
using Lanlavik.Web.Http.Versioning;

namespace Example.Web.Http
{
    /// <summary>The application's web application: the loader takes the class deriving the deepest from WebApiApplication.</summary>
    public class ExampleWebApiApplication : Lanlavik.Progiciel.Web.Http.WebApiApplication
    {
        public ExampleWebApiApplication()
        {
            // Registers the version that the controller's ApiVersionRange starts from; the tests
            // call the api/v1 routes.
            VersionConfiguration.Instance.AddVersion("1.0");
        }

        protected override bool HasAnyLinkedSqlInstance => false;
    }

    public class Entity : SerializableEntity
    {
        public int Id { get; set; }
    }

    public class Address : SerializableEntity
    {
        public string City { get; set; }
        public string Street { get; set; }
    }

    public class Person : Entity
    {
        public string Name { get; set; }
        public List<Address> Addresses { get; set; }
    }

    [ApiVersionRange(From = "1.0")]
    [RoutePrefix("api/v{version:apiVersion}/persons")]
    public class PersonsController : ExtendedApiControllerBase<HttpRequestContextBase>
    {
        // GET api/v1/persons/7?fields=id,addresses{city}
        [HttpGet, Route("{id:int}"), AllowAnonymous]
        public IHttpActionResult Get(int id, string fields = null)
        {
            var person = new Person { Id = id, Name = "Ada", Addresses = new List<Address> { new Address { City = "Lyon", Street = "Rue Neuve" } } };
            if (fields != null)
            {
                // With fields=id,addresses{city}, only Id and Addresses are kept on the person and
                // only City on each address; without fields, every property is serialized.
                person.DefineSerialisationFilter(fields);
            }
            return HttpGetResult(new BusinessResult<Person> { Value = person });
        }

        // Without [AllowAnonymous], a bearer token is asked for (ActivateWebAPIAuthentication).
        [HttpDelete, Route("{id:int}")]
        public IHttpActionResult Delete(int id) => HttpDeleteResult(new BusinessResult());
    }
}
