/*
 * Turns the per-instance field list of SerializableEntity into JSON.NET ShouldSerialize predicates
 * as contract properties are created, then hands each property on to the next filter in the chain.
 * On entity types, the serializableProperties property itself is never written. Every other
 * property is written only when its upper-cased JSON name appears in the instance's
 * SerializableProperties.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Reflection;

namespace Lanlavik.Web.Http.Serialization
{
    internal class SelectedFieldsFilter : SerializationFilter
    {
        #region CONSTANTS

        private const string _serializationPropName = "serializableProperties";

        #endregion

        #region SerializationFilter virtual methods implementation

        public override JsonProperty Filter(MemberInfo member, JsonProperty jProperty)
        {
            JsonProperty filteredJProperty = jProperty;

            // Only properties declared on SerializableEntity or on one of its subclasses are filtered.
            if (IsASerializableEntity(filteredJProperty))
            {
                var filterPredicate = DetermineFilter(filteredJProperty);
                filteredJProperty.AddFilterPredicate(filterPredicate);
            }

            return base.Filter(member, filteredJProperty);
        }


        #endregion

        #region privates methods

        private static bool IsASerializableEntity(JsonProperty jProperty)
        {
            return typeof(SerializableEntity).IsAssignableFrom(jProperty.DeclaringType);
        }

        private static Predicate<object> DetermineFilter(JsonProperty property)
        {
            Predicate<object> filterPredicate;

            // Matches the camel-cased JSON name of SerializableProperties, which keeps the field
            // list itself out of the output.
            if (string.Equals(property.PropertyName, _serializationPropName, StringComparison.Ordinal))
            {
                filterPredicate = ExcludedProperty();
            }
            else
            {
                filterPredicate = RequiredProperty(property);
            }

            return filterPredicate;
        }

        private static Predicate<object> ExcludedProperty()
        {
            return (instance) => { return false; };
        }

        private static Predicate<object> RequiredProperty(JsonProperty property)
        {
            return (instance) => {

                var serializableEntity = ((SerializableEntity)instance);

                // The resolver camel-cases JSON names while the list holds upper-cased CLR names,
                // so upper-casing the JSON name makes firstName match FIRSTNAME. The list is read
                // at serialization time, so whatever filter was last defined on the instance
                // applies.
                return serializableEntity.SerializableProperties.Contains(property.PropertyName.ToUpperInvariant());
            };
        }

        #endregion
    }
}
