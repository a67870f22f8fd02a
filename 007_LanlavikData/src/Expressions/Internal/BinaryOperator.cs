/*
 * Base for two-operand operators, pairing an OperatorType with the delegate that executes both
 * operand expressions against an ExpressionManager.
 */
using System;

namespace Lanlavik.Data.Expressions.Internal
{
	internal abstract class BinaryOperator : Operator
	{
		private readonly Func<ExpressionManager, Expression, Expression, object> _operation;

		internal Func<ExpressionManager, Expression, Expression, object> Operation
		{
			get { return _operation; }
		}

		protected BinaryOperator(OperatorType operatorType, Func<ExpressionManager, Expression, Expression, object> operation)
			: base(operatorType)
		{
			this._operation = operation;
		}
	}
}
