using System.Collections.Generic;
using System.Data;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// METHODS RELATED TO THE ADVANCED FILTER
    /// </summary>
    public static class AdvancedFilterHelper
    {

        /// <summary>
        /// the default list of criterion for a lookup field
        /// </summary>
        public static Criterion DefaultCriterionLookupKind
        {
            get
            {
                // Criterion is combined as bit flags here, so the result is a set of allowed
                // criteria rather than one value.
                return Criterion.Equal | Criterion.NotEqual | Criterion.Empty | Criterion.NotEmpty;
            }
        }

        /// <summary>
        /// the criterion with the belong operators
        /// </summary>
        public static Criterion CriterionLookupKindWithBelong
        {
            get
            {
                // Extends the default lookup set, so any change to DefaultCriterionLookupKind also
                // changes this set.
                return AdvancedFilterHelper.DefaultCriterionLookupKind | Criterion.Belong | Criterion.NotBelong;
            }
        }

        #region Filter
        /// <summary>
        /// Creates a <c>Filter</c> instance.
        /// </summary>
        /// <returns>A new <c>Filter</c> instance with initialized <c>ValueList</c> property.</returns>
        public static Filter CreateFilter()
        {
            // ValueList starts empty rather than null so callers can add keys without a null
            // check.
            return new Filter() { ValueList = new List<EntityKey>() };
        }

        /// <summary>
        /// Generates an empty filter element.
        /// </summary>
        /// <returns>An empty <c>FilterElement</c>.</returns>
        public static FilterElement GenerateEmptyGroup()
        {
            // A new group always holds one blank filter, so it is not empty by count;
            // RemoveEmptyGroups still drops it because that single child counts as empty.
            var groupOfElements = new FilterElement() { Group = new FilterGroup() { Filters = new List<FilterElement>() } };
            var simpleElement = new FilterElement() { Filter = CreateFilter() };
            groupOfElements.Group.Filters.Add(simpleElement);
            return groupOfElements;
        }

        /// <summary>
        /// Cleans the filter list.
        /// </summary>
        /// <param name="filterList"></param>
        public static void CleanFilters(IList<FilterElement> filterList)
        {
            if (HasElements(filterList))
            {
                // Runs first so the last element of every list carries no operator before the
                // emptiness checks, which require a null Operator.
                RemoveUnnecessaryOperators(filterList);
                // Groups are removed before trailing empty filters; a group left with one blank
                // filter is removed here rather than trimmed later.
                RemoveEmptyGroups(filterList);
                RemoveEmptyFilterInGroups(filterList);
                // Runs last so ToBeDefined filters keep their values through the emptiness checks,
                // although such filters never count as empty anyway.
                RemoveValueIfToBeDefined(filterList);
            }
        }

        /// <summary>
        /// Removes the operator of the last element of each list.
        /// </summary>
        /// <param name="filterList">Filter list.</param>
        internal static void RemoveUnnecessaryOperators(IList<FilterElement> filterList)
        {
            if (HasElements(filterList))
            {
                // The last element has nothing after it to join with, so its operator is dropped;
                // ExpressionHelper ignores it there too.
                filterList[filterList.Count - 1].Operator = null;
                foreach (FilterElement item in filterList)
                {
                    if ((item.Group != null) && (item.Group.Filters != null))
                    {
                        RemoveUnnecessaryOperators(item.Group.Filters);
                    }
                }
            }
        }

        /// <summary>
        /// Removes empty filter fields in groups.
        /// </summary>
        /// <param name="filterList">Filter list.</param>
        internal static void RemoveEmptyFilterInGroups(IList<FilterElement> filterList)
        {
            if (HasElements(filterList))
            {
                // Iterates backwards so removals deeper in the tree never shift indexes still to
                // be visited.
                for (int i = filterList.Count - 1; i >= 0; i--)
                {
                    FilterElement item = filterList[i];
                    if ((item.Group != null) && (item.Group.Filters != null))
                    {
                        //On supprime uniquement le dernier élément d'un groupe
                        if (item.Group.Filters.Count > 1)
                        {
                            // Only one trailing empty filter is removed per pass; two blank
                            // filters at the end leave the second-to-last in place.
                            FilterElement c = item.Group.Filters[item.Group.Filters.Count - 1];
                            if (IsNotGroupAndEmpty(c))
                            {
                                item.Group.Filters.Remove(c);
                                // The new last element must lose its operator, since it now closes
                                // the group.
                                item.Group.Filters[item.Group.Filters.Count - 1].Operator = null;
                            } 
                        }
                        if (item.Group.Filters.Count > 0)
                        {
                            RemoveEmptyFilterInGroups(item.Group.Filters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes empty groups.
        /// </summary>
        /// <param name="filterList">Filter list.</param>
        internal static void RemoveEmptyGroups(IList<FilterElement> filterList)
        {
            if (HasElements(filterList))
            {
                // Iterates backwards because items of this same list may be removed.
                for (int i = filterList.Count - 1; i >= 0; i--)
                {
                    FilterElement item = filterList[i];
                    if (item.Group != null)
                    {
                        // If Filters is null, we remove the group.
                        if (item.Group.Filters == null)
                        {
                            filterList.Remove(item);
                        }
                        else
                        {
                            if (item.Group.Filters.Count > 0)
                            {
                                // First we need to check group inside groups
                                RemoveEmptyGroups(item.Group.Filters);
                            }
                            if (HasNoFilledChild(item.Group.Filters))
                            {
                                filterList.Remove(item);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Remove value of each ToBeDefined <c>Filter</c>
        /// </summary>
        /// <param name="filterList"></param>
        internal static void RemoveValueIfToBeDefined(IList<FilterElement> filterList)
        {
            if (HasElements(filterList))
            {
                foreach (var item in filterList)
                {
                    RemoveValueIfToBeDefined(item);
                }
            }
        }

        /// <summary>
        /// Remove value of each ToBeDefined <c>Filter</c>
        /// </summary>
        /// <param name="filterElement"></param>
        private static void RemoveValueIfToBeDefined(FilterElement filterElement)
        {
            if (filterElement.Filter != null && filterElement.Filter.ToBeDefined)
            {
                filterElement.Filter.Value = null;
                filterElement.Filter.ValueList = null;
                // Empty and NotEmpty need no value, so such a filter is complete once cleared and
                // no longer waits for user input.
                if (CriterionIsEmptyOrNotEmpty(filterElement.Filter.Criterion))
                {
                    filterElement.Filter.ToBeDefined = false;
                }
            }
            else if (filterElement.Group != null && filterElement.Group.Filters != null)
                RemoveValueIfToBeDefined(filterElement.Group.Filters);
        }

        /// <summary>
        /// Checks if filter list has elements.
        /// </summary>
        /// <param name="filterList">Filter list.</param>
        /// <returns></returns>
        private static bool HasElements(IList<FilterElement> filterList)
        {
            return filterList != null && filterList.Count > 0;
        }

        /// <summary>
        /// Checks classes that do not have fill attributes.
        /// </summary>
        /// <param name="groupChildren">Children filter list.</param>
        /// <returns></returns>
        private static bool HasNoFilledChild(IList<FilterElement> groupChildren)
        {
            bool empty = false;

            // A group with no children, or with only one blank filter, counts as empty; a single
            // real filter or group keeps it.
            if (groupChildren.Count == 0)
            {
                empty = true;
            }
            else if (groupChildren.Count == 1 && IsNotGroupAndEmpty(groupChildren[0]))
            {
                empty = true;
            }

            return empty;
        }

        private static bool IsNotGroupAndEmpty(FilterElement filtre)
        {
            // An element with neither filter nor group is empty, as is a filter with no field,
            // criterion, value, operator or pending definition.
            return (filtre.Filter == null && filtre.Group == null) || IsAnEmptyFilter(filtre);
        }

        private static bool IsAnEmptyFilter(FilterElement filtre)
        {
            return (filtre.Filter != null
                        && string.IsNullOrEmpty(filtre.Filter.FilterFieldId)
                        && filtre.Filter.Criterion == null
                        && filtre.Filter.Value == null
                        && filtre.Operator == null
                        && filtre.Filter.ToBeDefined == false);
        }

        /// <summary>
        /// Check if a <c>Criterion</c> is <c>Empty</c> or <c>NotEmpty</c>.
        /// </summary>
        /// <param name="criterion">Criterion to check.</param>
        internal static bool CriterionIsEmptyOrNotEmpty(Criterion? criterion)
        {
            return !CriterionIsNotEmptyOrNotEmpty(criterion);
        }

        /// <summary>
        /// Check if a <c>Criterion</c> is not <c>Empty</c> or <c>NotEmpty</c>.
        /// </summary>
        /// <param name="criterion">Criterion to check.</param>
        internal static bool CriterionIsNotEmptyOrNotEmpty(Criterion? criterion)
        {
            // A null criterion is neither Empty nor NotEmpty, so this returns true for null.
            return !(criterion == Criterion.Empty || criterion == Criterion.NotEmpty);
        }
        #endregion
    }
}
