using System;

namespace Lanlavik.Web.Http
{
    /// <summary>
    /// Indique le niveau d'accessibilité attendu (intranet ou marketplace), permet d'être appliqué sur les méthodes représentants un endpoint
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ApiAccessLevelAttribute : Attribute
    {
        /// <summary>
        /// Constructeur de l'attribut ApiAccessLevelAttribute
        /// </summary>
        /// <param name="accessLevel">Endpoint accessible côté marketplace</param>
        public ApiAccessLevelAttribute(ApiAccessLevel accessLevel)
        {
            // The value is fixed at construction and has no public setter. Since AllowMultiple is
            // false, a method carries at most one level, and that level overrides the
            // documentation default.
            AccessLevel = accessLevel;
        }

        /// <summary>
        /// Niveau d'accessibilité de l'endpoint associé
        /// </summary>
        public ApiAccessLevel AccessLevel { get; private set; }
    }
}
