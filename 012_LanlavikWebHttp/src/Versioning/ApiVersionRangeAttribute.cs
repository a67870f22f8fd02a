using System;

namespace Lanlavik.Web.Http.Versioning
{
    /// <summary>
    /// Attribut sur les classes pour préciser quelle version d'endpoint est supportée
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApiVersionRangeAttribute : ApiVersionRangeBaseAttribute
    {
        /// <summary>
        /// Constructeur de l'attribut ApiVersionRangeAttribute
        /// </summary>
        public ApiVersionRangeAttribute()
        {
        }
    }
}
