/*
 * Decides which criteria a filter field offers, as a flags combination of Criterion values: an
 * explicit AllowedCriteria on the field wins, and otherwise a default is derived from the field's
 * lookup kind and then its type.
 */
using System;
using System.Resources;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// Helper for the FilterField
    /// </summary>
    public static class FilterFieldHelper
    {
        /// <summary>
        /// retrieve the criteria allowed for the given field
        /// </summary>
        /// <param name="filterField"></param>
        /// <returns></returns>
        public static Criterion GetAllowedCriteria(FilterField filterField)
        {
            // A null field throws; a non-null AllowedCriteria is returned as is, even one holding
            // no flags, and only a null one falls back to the defaults.
            if (filterField == null)
                throw new ArgumentNullException("filterField");
            else if (filterField.AllowedCriteria == null)
                return GetDefaultCriterion(filterField);
            else
                return (Criterion)filterField.AllowedCriteria;
        }

        private static Criterion GetDefaultCriterion(FilterField filterField)
        {
            // A non-empty LookupKind overrides FieldType, giving Equal, NotEqual, Empty and
            // NotEmpty, so an Integer lookup field is not offered GreaterThan.
            if (!string.IsNullOrEmpty(filterField.LookupKind))
                return AdvancedFilterHelper.DefaultCriterionLookupKind;
            else
            {
                switch (filterField.FieldType)
                {
                    case FieldType.String:
                        // Text fields get the matching operators but no ordering comparisons.
                        return Criterion.Equal | Criterion.NotEqual | Criterion.Contain | Criterion.NotContain | Criterion.StartWith | Criterion.EndWith | Criterion.Empty | Criterion.NotEmpty;
                    case FieldType.Integer:
                    case FieldType.Decimal:
                        // Numbers and dates share one set: equality, ordering and emptiness.
                        return Criterion.Equal | Criterion.NotEqual | Criterion.GreaterThan | Criterion.LessThan | Criterion.GreaterThanOrEqual | Criterion.LessThanOrEqual | Criterion.Empty | Criterion.NotEmpty;
                    case FieldType.Date:
                        return Criterion.Equal | Criterion.NotEqual | Criterion.GreaterThan | Criterion.LessThan | Criterion.GreaterThanOrEqual | Criterion.LessThanOrEqual | Criterion.Empty | Criterion.NotEmpty;
                    case FieldType.Boolean:
                        return Criterion.Equal | Criterion.NotEqual;
                    // Any other field type offers Equal alone.
                    default:
                        return Criterion.Equal;
                }
            }
        }
    }
}
