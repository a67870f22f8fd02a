/*
 * Holds bindable query parameters: the paths to query, the criteria value and the comparison
 * operator. Each setter raises a change notification only when the stored value differs.
 */
using Lanlavik.Data.Expressions;

namespace Lanlavik.Data.Query.Internal
{
    public abstract class QueryParamsBase : BindableObjectBase
    {
        private string[] _paths;

        public string[] Paths
        {
            get { return _paths; }
            set
            {
                // Arrays are compared by reference, so assigning a new array with the same paths
                // still raises Paths.
                if (_paths == value) return;
                _paths = value;
                RaisePropertyChanged("Paths");
            }
        }

        private object _criteria;

        public object Criteria
        {
            get { return _criteria; }
            set
            {
                if (_criteria == value) return;
                _criteria = value;
                RaisePropertyChanged("Criteria");
            }
        }

        /// <summary>
        /// Starts as StartsWith until it is assigned.
        /// </summary>
        private OperatorType _operator = OperatorType.StartsWith;

        public OperatorType Operator
        {
            get { return _operator; }
            set
            {
                if (_operator == value) return;
                _operator = value;
                RaisePropertyChanged("Operator");
            }
        }
    }
}
