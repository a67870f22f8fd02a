/*
 * Adds a condition to a JSON.NET property's ShouldSerialize callback, so that several filters can
 * each help decide whether a property is written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Lanlavik.Web.Http.Serialization
{
    /// <summary>
    /// Extension class for JSON.NET property <see cref="JsonProperty"/>.
    /// </summary>
    internal static class JsonPropertyExtensions
    {
        #region methods

        internal static void AddFilterPredicate(this JsonProperty jProperty, Predicate<object> filterPredicate)
        {

            Requires.NotNull(jProperty, "jProperty");
            Requires.NotNull(filterPredicate, "filterPredicate");

            // An existing predicate is passed to And together with the new one instead of being
            // overwritten; when none is set, the new predicate is used as is.
            if (jProperty.ShouldSerialize != null)
            {
                jProperty.ShouldSerialize = jProperty.ShouldSerialize.And(filterPredicate);
            }
            else
            {
                jProperty.ShouldSerialize = filterPredicate;
            }
        }

        #endregion
    }
}
