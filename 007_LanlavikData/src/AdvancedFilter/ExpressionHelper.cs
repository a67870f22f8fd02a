/*
 * Turns a tree of advanced-filter elements into one Expression, resolving each simple filter
 * against a list of FilterField definitions. The public list overload starts a recursive walk:
 * each element becomes an expression through the element overload. That overload descends into a
 * group through the list overload again, or into a single Filter through the filter overload. The
 * filter overload finds the field by id, converts the raw value to the field's type and maps the
 * criterion to an OperatorType, while the list walk maps And/Or. An empty list or group yields
 * null rather than an expression.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

using Lanlavik.Data.AdvancedFilter;
using Lanlavik.Data.Expressions;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// Helper for the advanced filter management
    /// </summary>
    public static class ExpressionHelper
    {
        #region BuildExpression

        /// <summary>
        /// Builds an expression from a serie of filters
        /// </summary>        
        /// <returns></returns> 
        public static Expression BuildExpression(IList<FilterElement> filters, IList<FilterField> filterFields)
        {
            // A null or empty list gives no expression, so an empty group nested in a larger
            // filter also produces a null operand.
            if (filters == null || filters.Count == 0)
                return null;
            return BuildExpression(filters, filterFields, null);
        }

        /// <summary>
        /// Builds an expression from a serie of filters (recursive)
        /// </summary>
        private static Expression BuildExpression(IList<FilterElement> filters, IList<FilterField> filterFields, Expression previousExp)
        {
            // The list is folded from its first element, with And binding tighter than Or. For [a
            // And, b Or, c], a is passed down as previousExp, b becomes a And b, and its Or gives
            // (a And b) Or c, with c built from a fresh chain.
            var element = filters[0];
            if (element == null)
                throw new ArgumentException("The FilterElement List should not contain null value !", "filters");

            var sameOperatorExp = BuildExpression(element, filterFields);
            // Skip copies the tail into a new list, so the caller's list is not changed; a single
            // element gives null and ends the recursion.
            var remainingList = filters.Count > 1 ? filters.Skip(1).ToList() : null;
            // previousExp holds the And-chain built so far; joining it here keeps each run of And
            // terms in one left-nested operand.
            if (previousExp != null)
                sameOperatorExp = Expression.Binary(previousExp, ConvertOperator(Operator.And), sameOperatorExp);

            Expression resultExp;

            // An Operator on the last element is ignored, and an element whose Operator is null
            // ends the chain, so elements after it are not added.
            if (element.Operator != null && remainingList != null && remainingList.Count > 0)
            {
                if (element.Operator == Operator.Or)
                {
                    // Or closes the current And-chain and builds the rest as a new chain with no
                    // previousExp, putting the whole remainder on the right: [a Or, b And, c]
                    // gives a Or (b And c).
                    resultExp = Expression.Binary(sameOperatorExp, ConvertOperator((Operator)element.Operator), BuildExpression(remainingList, filterFields));
                }
                else
                {
                    // Any operator other than Or continues the chain, and the join above always
                    // uses And.
                    resultExp = BuildExpression(remainingList, filterFields, sameOperatorExp);
                }
            }
            else
            {
                resultExp = sameOperatorExp;
            }
            return resultExp;
        }

        /// <summary>
        /// Builds an expression from a filterElement
        /// </summary>
        /// <param name="filterElement"></param>                
        /// <returns></returns>                
        public static Expression BuildExpression(FilterElement filterElement, IList<FilterField> filterFields)
        {
            if (filterElement == null)
                return null;

            Expression exp = null;
            if (filterElement.Group != null)
            {
                // Group takes precedence: when both Group and Filter are set, Filter is ignored.
                // The group's own list follows the same And/Or rules.
                exp = BuildExpression(filterElement.Group.Filters, filterFields);
            }
            else
            {
                exp = BuildExpression(filterElement.Filter, filterFields);
            }

            return exp;
        }

        /// <summary>
        /// Builds an expression from a simple filter
        /// </summary>
        /// <param name="filter"></param>                
        /// <param name="filterFields"></param>
        /// <returns></returns>
        public static Expression BuildExpression(Filter filter, IList<FilterField> filterFields)
        {
            if (filter == null)
                return null;

            // A filter still waiting for a user value cannot become an expression; it has to be
            // filled in or cleared first.
            if (filter.ToBeDefined)
                throw new InvalidOperationException(FrameworkResources.Instance.GetString("AdvancedFilter.AdvancedFilter.ToBeDefinedNotManaged"));

            // A missing or unmatched FilterFieldId throws instead of producing a partial
            // expression.
            FilterField filterField = GetField(filter, filterFields);
            if (filterField == null)
                throw new ArgumentNullException(FrameworkResources.Instance.GetString("AdvancedFilter.AdvancedFilter.NullFieldDuringExpressionGeneration"));

            Func<object, object> valueFunc = null;
            object value;
            // Belong and NotBelong compare against the whole ValueList of keys, and Value is not
            // read.
            if (filter.Criterion == Criterion.Belong || filter.Criterion == Criterion.NotBelong)
            {
                value = filter.ValueList;
            }
            else
            {
                // An EntityKey is passed through unchanged whatever the field type.
                if (filter.Value is EntityKey)
                {
                    value = filter.Value;
                }
                else if (filterField.FieldType == FieldType.Decimal)
                {
                    try
                    {
                        // Parses the text form in the current culture, so "3,5" gives 3.5 where
                        // comma is the decimal separator; text that does not parse becomes a null
                        // constant rather than an error.
                        value = (filter.Value != null) ? (object)decimal.Parse(filter.Value.ToString(), System.Globalization.CultureInfo.CurrentCulture) : null;
                    }
                    catch (InvalidCastException)
                    {
                        value = null;
                    }
                    catch (FormatException)
                    {
                        value = null;
                    }
                }
                else if (filterField.FieldType == FieldType.Integer)
                {
                    try
                    {
                        // Same rule for integers; a number outside the int range raises
                        // OverflowException, which these handlers do not catch.
                        value = (filter.Value != null) ? (object)int.Parse(filter.Value.ToString(), System.Globalization.CultureInfo.CurrentCulture) : null;
                    }
                    catch (InvalidCastException)
                    {
                        value = null;
                    }
                    catch (FormatException)
                    {
                        value = null;
                    }
                }
                else
                {
                    value = filter.Value;
                }
            }


            if (filterField.FieldType == FieldType.String) // add automatic text to plain text conversion only
            {
                valueFunc = new Func<object, object>(StringFunction);
            }

            // The result compares the field's Path, with valueFunc as its value function (null for
            // every type but String), against the converted value as a constant.
            return Expression.Binary(
                    Expression.Property(filterField.Path, valueFunc),
                    ConvertCriterion(filter.Criterion),
                    Expression.Constant(value));
        }

        /// <summary>
        /// Non-string values, null included, come back unchanged; only strings go through
        /// RTFHelper.RTFToText.
        /// </summary>
        private static object StringFunction(object data)
        {
            object result = data;
            string dataString = data as string;
            
            if (dataString != null)
            {
                result = RTFHelper.RTFToText(dataString);
            }
            return result;
        }

        /// <summary>
        /// return the field associated with the filter
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="filterFields"></param>
        /// <returns></returns>
        public static FilterField GetField(Filter filter, IList<FilterField> filterFields)
        {
            // Ids are compared exactly and case-sensitively, and the first match wins when ids
            // repeat; a null filter, a null or empty field list or an empty id gives null.
            return (filter != null && filterFields != null && !string.IsNullOrEmpty(filter.FilterFieldId) && filterFields.Count > 0) ? filterFields.Where(item => string.Equals(filter.FilterFieldId, item.Id)).FirstOrDefault() : null;
        }

        /// <summary>
        /// Criterion values are combined with | elsewhere, so a value holding more than one flag
        /// matches no case and, like null, throws. Equal maps to the case-insensitive comparison,
        /// while NotEqual maps to plain NotEquals.
        /// </summary>
        private static OperatorType ConvertCriterion(Criterion? criterion)
        {
            if (criterion.HasValue)
            {

                switch (criterion.Value)
                {
                    case Criterion.Contain:
                        return OperatorType.Contains;
                    case Criterion.Empty:
                        return OperatorType.IsEmpty;
                    case Criterion.EndWith:
                        return OperatorType.EndsWith;
                    case Criterion.Equal:
                        return OperatorType.EqualsCaseInsensitive;
                    case Criterion.GreaterThan:
                        return OperatorType.GreaterThan;
                    case Criterion.GreaterThanOrEqual:
                        return OperatorType.GreaterThanOrEqual;
                    case Criterion.LessThan:
                        return OperatorType.LessThan;
                    case Criterion.LessThanOrEqual:
                        return OperatorType.LessThanOrEqual;
                    case Criterion.NotContain:
                        return OperatorType.NotContains;
                    case Criterion.NotEmpty:
                        return OperatorType.IsNotEmpty;
                    case Criterion.NotEqual:
                        return OperatorType.NotEquals;
                    case Criterion.StartWith:
                        return OperatorType.StartsWith;
                    case Criterion.Belong:
                        return OperatorType.Belong;
                    case Criterion.NotBelong:
                        return OperatorType.NotBelong;
                }
            }

            throw new InvalidOperationException(FrameworkResources.Instance.GetString("AdvancedFilter.AdvancedFilter.NotManagedCriterion"));
        }

        /// <summary>
        /// Only And and Or are mapped; any other value throws.
        /// </summary>
        private static OperatorType ConvertOperator(Operator operateur)
        {
            switch (operateur)
            {
                case Operator.And:
                    return OperatorType.And;
                case Operator.Or:
                    return OperatorType.Or;
            }

            throw new InvalidOperationException(FrameworkResources.Instance.GetString("AdvancedFilter.AdvancedFilter.NotManagedOperator"));
        }

        #endregion
    }
}
