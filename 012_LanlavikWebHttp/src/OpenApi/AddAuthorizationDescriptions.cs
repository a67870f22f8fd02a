/*
 * Swashbuckle operation filter that documents authentication on secured actions. For every action
 * without AllowAnonymous, it adds a required 'Authorization' header parameter and a '401
 * Unauthorized' response to the generated Swagger operation. An existing parameter with that name
 * or a response with that status code is left as it is, so running the filter twice adds nothing
 * new.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using Lanlavik.Web.Http.Controllers;
using Swashbuckle.Swagger;

namespace Lanlavik.Web.Http.OpenApi
{
    /// <summary>
    /// Apply header 'Authorization' on APIs that are secured by a 'IAuthorizationFilter' in Swagger.
    /// Устанавливает заголовок "Авторизация" для API, которые защищены "IAuthorizationFilter" в Swagger.
    /// </summary>
    internal class AddAuthorizationDescriptions : IOperationFilter
    {
        /// <summary>
        /// Built lazily once and cached in a static field, so the same Parameter instance is added
        /// to every secured operation.
        /// </summary>
        private static Parameter _authorizationParameter;

        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            // A null operation is ignored rather than rejected.
            if (null == operation)
            {
            }
            else
            {
                if (AllowAnonymous(apiDescription))
                {
                    return;
                }

                AddAuthorizationHeader(operation);
                AddUnauthrorizedResponse(operation);
            }
        }

        // Private methods
        // --------------------------------
        private static void AddAuthorizationHeader(Operation operation)
        {
            if (null == operation.parameters)
            {
                operation.parameters = new List<Parameter>();
            }

            // Matching on the name keeps an Authorization parameter that is already declared from
            // being added a second time.
            if (false == operation.parameters.Any(p => p.name == "Authorization"))
            {
                operation.parameters.Add(TranslateAuthorizationHeaderToSwaggerParameter());
            }
        }

        private static Parameter TranslateAuthorizationHeaderToSwaggerParameter()
        {
            if (null == _authorizationParameter)
            {
                _authorizationParameter = new Parameter
                {
                    description = "The authorization token; format: 'Bearer AUTH_TOKEN'",
                    @in = "header",
                    name = "Authorization",
                    required = true,
                    type = "string"
                };
            }

            return _authorizationParameter;
        }

        private static void AddUnauthrorizedResponse(Operation operation)
        {
            // Responses are keyed by status code text, so the check uses the string '401'.
            if (false == operation.responses.ContainsKey("401"))
            {
                operation.responses.Add("401", new Response { description = "Unauthorized" });
            }
        }

        private static bool AllowAnonymous(ApiDescription apiDescription)
        {
            return
                apiDescription.ActionDescriptor.AllowAnonymous();

        }
    }
}
