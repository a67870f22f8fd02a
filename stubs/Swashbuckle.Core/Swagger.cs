// Stand-in for Swashbuckle.Core (Swashbuckle.Swagger), which NuGet does not serve here.
// The Swagger 2.0 model that the filters of IW.Web.Http change, and the registry of the schemas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Swashbuckle.Swagger
{
    public class SwaggerDocument
    {
        public string swagger = "2.0";
        public Info info;
        public string host;
        public string basePath;
        public IList<string> schemes;
        public IDictionary<string, IDictionary<string, Operation>> paths;
        public IDictionary<string, Schema> definitions;
    }

    public class Info
    {
        public string version;
        public string title;
    }

    public class Operation
    {
        public IList<string> tags;
        public string operationId;
        public IList<Parameter> parameters;
        public IDictionary<string, Response> responses;
        public bool? deprecated;
    }

    public class Parameter
    {
        public string name;
        public string @in;
        public string description;
        public bool? required;
        public string type;
        public string format;
        public Schema items;
        public Schema schema;
    }

    public class Response
    {
        public string description;
        public Schema schema;
    }

    public class Schema
    {
        [JsonProperty("$ref")]
        public string @ref;
        public string type;
        public string format;
        public IDictionary<string, Schema> properties;
        public Schema items;
        public object example;
    }

    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }

    public interface ISchemaFilter
    {
        void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type);
    }

    /// <summary>Gives the schema of a type: inline for simple types and lists, a reference to
    /// <see cref="Definitions"/> for objects, to which the schema filters are applied.</summary>
    public class SchemaRegistry
    {
        private readonly IContractResolver _contractResolver;
        private readonly IEnumerable<ISchemaFilter> _schemaFilters;

        public SchemaRegistry(IContractResolver contractResolver, IEnumerable<ISchemaFilter> schemaFilters)
        {
            _contractResolver = contractResolver ?? new DefaultContractResolver();
            _schemaFilters = schemaFilters;
            Definitions = new SortedDictionary<string, Schema>(StringComparer.Ordinal);
        }

        public IDictionary<string, Schema> Definitions { get; }

        public Schema GetOrRegister(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object))
            {
                return new Schema { type = "object" };
            }
            Schema primitive = PrimitiveSchema(type);
            if (primitive != null)
            {
                return primitive;
            }
            JsonContract contract = _contractResolver.ResolveContract(type);
            if (contract is JsonArrayContract array)
            {
                return new Schema { type = "array", items = GetOrRegister(array.CollectionItemType ?? typeof(object)) };
            }
            // Dictionaries and every contract that is neither an array nor an object come back
            // here as a bare object. Swashbuckle instead describes a dictionary's values under
            // additionalProperties.
            if (contract is JsonDictionaryContract || !(contract is JsonObjectContract objectContract))
            {
                return new Schema { type = "object" };
            }

            string id = SchemaId(type);
            if (!Definitions.ContainsKey(id))
            {
                var schema = new Schema { type = "object", properties = new SortedDictionary<string, Schema>(StringComparer.Ordinal) };
                Definitions[id] = schema;
                foreach (JsonProperty property in objectContract.Properties.Where(p => !p.Ignored))
                {
                    schema.properties[property.PropertyName] = GetOrRegister(property.PropertyType);
                }
                foreach (ISchemaFilter filter in _schemaFilters)
                {
                    filter.Apply(schema, this, type);
                }
            }
            return new Schema { @ref = "#/definitions/" + id };
        }

        private static string SchemaId(Type type)
        {
            return type.IsGenericType
                ? type.Name.Substring(0, type.Name.IndexOf('`')) + "[" + string.Join(",", type.GetGenericArguments().Select(SchemaId)) + "]"
                : type.Name;
        }

        internal static Schema PrimitiveSchema(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return new Schema { type = "boolean" };
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: case TypeCode.UInt32:
                    return new Schema { type = "integer", format = "int32" };
                case TypeCode.Int64: case TypeCode.UInt64: return new Schema { type = "integer", format = "int64" };
                case TypeCode.Single: return new Schema { type = "number", format = "float" };
                case TypeCode.Double: case TypeCode.Decimal: return new Schema { type = "number", format = "double" };
                case TypeCode.DateTime: return new Schema { type = "string", format = "date-time" };
                case TypeCode.String: case TypeCode.Char: return new Schema { type = "string" };
            }
            // Enums become plain strings here, and their values are not listed. Swashbuckle by
            // default describes an enum as an int32 integer, with its values listed under enum.
            if (type.IsEnum || type == typeof(TimeSpan) || type == typeof(Uri) || type == typeof(DateTimeOffset))
            {
                return new Schema { type = "string", format = type == typeof(DateTimeOffset) ? "date-time" : null };
            }
            return type == typeof(Guid) ? new Schema { type = "string", format = "uuid" } : null;
        }
    }
}
