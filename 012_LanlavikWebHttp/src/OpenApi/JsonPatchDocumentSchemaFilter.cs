/*
 * Swashbuckle schema filter that gives every JsonPatchDocument<T> schema an example body: a
 * one-element array holding a 'replace' operation on a sample path. Schemas for other types are
 * left unchanged.
 */
using System;
using Marvin.JsonPatch;
using Marvin.JsonPatch.Operations;
using Swashbuckle.Swagger;

namespace Lanlavik.Web.Http.OpenApi
{
    internal class JsonPatchDocumentSchemaFilter : ISchemaFilter
    {
        public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
        {
            Requires.NotNull(schema, nameof(schema));
            Requires.NotNull(type, nameof(type));

            // Comparing the generic definition matches every closed form, such as
            // JsonPatchDocument<string>, whatever T is.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(JsonPatchDocument<>))
            {
                schema.example = new[]
                                 {
                                     new Marvin.JsonPatch.Operations.Operation
                                     {
                                        op = "replace",
                                        path = "/SamplePath",
                                        value = "UpdatedValue"
                                     }
                                 };
            }
        }
    }
}
