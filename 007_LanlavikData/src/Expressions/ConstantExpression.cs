namespace Lanlavik.Data.Expressions
{
    /// <summary>
    /// Represent a constant value, data fixed for the execution of the request
    /// Are used for the comparison values, for limits or absolute values of the request
    /// </summary>
    public class ConstantExpression : Expression
    {
        /// <summary>
        /// Build the constant based on the received value
        /// </summary>
        /// <param name="value">Value stored by the constant</param>
        internal ConstantExpression(object value)
        {
            this._value = value;
        }

        /// <summary>
        /// Evaluate the Constant on its execution into an SQL request, returning its value
        /// </summary>
        /// <param name="manager">The ExpressionManager managing the expression</param>
        /// <returns>The value passed in parameter during the construction (ConstantExpression object)</returns>
        public override object Execute(ExpressionManager manager)
        {
            // The manager is ignored; the same stored object comes back every time, even when it
            // is null.
            return this._value;
        }

        /// <summary>
        /// Store the value of the constant expression
        /// </summary>
        private readonly object _value;
    }
}
