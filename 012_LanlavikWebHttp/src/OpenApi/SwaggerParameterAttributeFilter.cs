/*
 * Swashbuckle operation filter that turns each SwaggerParameterAttribute on an action into a
 * Swagger parameter. When OverrideDefault is set, the new parameter replaces the one already
 * generated under the same name.
 */
using Swashbuckle.Swagger;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;

namespace Lanlavik.Web.Http.OpenApi
{
    internal class SwaggerParameterAttributeFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            Requires.NotNull(operation, nameof(operation));
            Requires.NotNull(apiDescription, nameof(apiDescription));

            var attributes = apiDescription.ActionDescriptor.GetCustomAttributes<SwaggerParameterAttribute>();

            foreach (var attribute in attributes)
            {
                if (operation.parameters == null)
                {
                    operation.parameters = new List<Parameter>();
                }

                if (attribute.OverrideDefault)
                {
                    // First throws InvalidOperationException when no parameter has that name, so
                    // OverrideDefault needs an existing parameter. The replacement is appended at
                    // the end, not put back in the old position.
                    operation.parameters.Remove(operation.parameters.First(p => p.name == attribute.Name));
                }

                // The type is the lowercased CLR type name: typeof(int) gives 'int32' and
                // typeof(string) gives 'string'. A null DataType leaves the type unset.
                operation.parameters.Add(new Parameter
                {
                    name = attribute.Name,
                    description = attribute.Description,
                    /* может принимать значение query, header, path или formData https://github.com/Swagger-2/Swagger-Spec/tree/2.0#parameterObject */
                    @in = attribute.ParameterType,
                    /* допустимый тип параметра https://github.com/Swagger-2/Swagger-Spec/blob/2.0/versions/2.0.md#dataTypes */
                    type = attribute.DataType?.Name.ToLowerInvariant(),
                    required = attribute.Required

                });
            }

        }
    }
}
