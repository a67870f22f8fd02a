/*
 * Search parameters add to the base query parameters a start item, a search direction, extra
 * expression functions and two initialization flags. Clone copies the bindable settings into a new
 * instance. The CODE_ANALYSIS define keeps the conditional SuppressMessage attributes below in the
 * compiled metadata.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using Lanlavik.Data.Expressions;
using Lanlavik.Data.Query.Internal;

namespace Lanlavik.Data.Query
{
    public class QuerySearchParams : QueryParamsBase
    {
        public QuerySearchParams Clone()
        {
            // The copy shares the Paths array and the Criteria and StartItem references. The two
            // expression-function arrays and ShouldLoadItems are not copied, so on the copy they
            // stay null and true.
            return new QuerySearchParams
                {
                    Criteria = Criteria,
                    Operator = Operator,
                    Orientation = Orientation,
                    Paths = Paths,
                    StartItem = StartItem,
                    ShouldInitialize = ShouldInitialize
                };
        }


        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public Func<ExpressionFunctionParametersBase, object>[] ExpressionAdditionalFunctions { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public ExpressionFunctionParametersBase[] ExpressionFunctionsParameters { get; set; }

        private object _startItem;
        public object StartItem
        {
            get { return _startItem; }
            set
            {
                // This is a reference comparison, as in the base class; a null start item is
                // accepted.
                if (_startItem == value) return;
                _startItem = value;
                RaisePropertyChanged("StartItem");
            }
        }

        private SearchOrientation _orientation = SearchOrientation.TopToBottom;

        public SearchOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation == value) return;
                _orientation = value;
                RaisePropertyChanged("Orientation");
            }
        }

        private bool _shouldInitialize = true;

        public bool ShouldInitialize
        {
            get { return _shouldInitialize; }
            set
            {
                if (_shouldInitialize != value)
                {
                    _shouldInitialize = value;
                    RaisePropertyChanged("ShouldInitialize");
                }
            }
        }

        private bool _shouldLoadItems = true;

        /// <summary>
        /// This internal flag defaults to true and, unlike the other properties, never raises
        /// PropertyChanged when it changes.
        /// </summary>
        internal bool ShouldLoadItems
        {
            get { return _shouldLoadItems; }
            set
            {
                if (_shouldLoadItems != value)
                {
                    _shouldLoadItems = value;
                }
            }
        }
    }
}
