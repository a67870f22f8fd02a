using Lanlavik.Data.Expressions.Internal;

namespace Lanlavik.Data.Expressions
{
    /// <summary>
    /// Implementation of the binary expression
    /// </summary>
    public class BinaryExpression : Expression
    {
        /// <summary>
        /// Construct for a subExpression, with the operator and their operands
        /// </summary>
        /// <param name="firstOperand">First operand</param>
        /// <param name="op">The operator to apply between FirstOperand and SecondOperand</param>
        /// <param name="secondOperand">second operand</param>
        internal BinaryExpression(Expression firstOperand, BinaryOperator op, Expression secondOperand)
        {
            // The operands are kept unevaluated; the operator decides when, and whether, each is
            // run.
            this._fistOperand = firstOperand;
            this._operator = op;
            this._secondOperand = secondOperand;
        }

        /// <summary>
        /// Execution of this expression
        /// </summary>
        /// <param name="manager">The ExpressionManager managing the expression</param>
        /// <returns>Value of the execution of the expression based on the execution of each operands calculed with the ExpressionManager</returns>
        public override object Execute(ExpressionManager manager)
        {           
            //extract the operation to apply between first and secondOperand
            System.Func<ExpressionManager, Expression, Expression, object> operation = this._operator.Operation;

            //call of the operation on the operands
            return operation(manager, this._fistOperand, this._secondOperand);
        }

        /// <summary>
        /// First operand of the expression
        /// Required for the read of the processing by the compiler
        /// </summary>
        private readonly Expression _fistOperand;
        /// <summary>
        /// Second operand of the expression
        /// Required for the process by the compiler
        /// </summary>
        private readonly Expression _secondOperand;
        /// <summary>
        /// Store the operation to be performed
        /// </summary>
        private BinaryOperator _operator;
    }
}
