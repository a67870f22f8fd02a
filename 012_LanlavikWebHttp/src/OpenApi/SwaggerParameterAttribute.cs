using System;

namespace Lanlavik.Web.Http.OpenApi
{
    /// <summary>
    /// Override or add a Swagger parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public sealed class SwaggerParameterAttribute : Attribute
    {

        /// <summary>
        /// Override or add a Swagger parameter
        /// </summary>
        /// <param name="name"> The name of the parameter in query</param>
        /// <param name="description">The description of the parameter In Swagger</param>
        public SwaggerParameterAttribute(string name, string description)
        {
            // Only Name and Description are set here; DataType, ParameterType, Required and
            // OverrideDefault are named arguments.
            Name = name;
            Description = description;
        }

        /// <summary>
        /// The name of the parameter in query
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The data type of the parameter In Swagger
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Indicate whether the parameter is Required or not
        /// </summary>
        public bool Required { get; set; } = false;

        /// <summary>
        /// The location of the parameter (query, header, path or formData)
        /// </summary>
        public string ParameterType { get; set; }


        /// <summary>
        /// The description of the parameter In Swagger
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Remove the default behavior for a paramter and replace it. Only relevant when using [FromBody].
        /// </summary>
        public bool OverrideDefault { get; set; } = false;
    }
}
