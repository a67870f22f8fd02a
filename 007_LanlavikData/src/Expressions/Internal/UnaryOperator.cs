namespace Lanlavik.Data.Expressions.Internal
{
	using System;

	/// <summary>
	/// Opérateur unaire, c'est à dire qui a une expression sur le côté droit et rien sur la gauche.
	/// </summary>
	internal abstract class UnaryOperator : Operator
	{
		/// <summary>
		/// Receives the expression manager and the right-hand operand and returns the evaluated
		/// result.
		/// </summary>
		private readonly Func<ExpressionManager, Expression, object> _operation;

		internal Func<ExpressionManager, Expression, object> Operation
		{
			get
			{
				return this._operation;
			}
		}

		protected UnaryOperator(OperatorType operatorType, Func<ExpressionManager, Expression, object> operation) : base(operatorType)
		{
			this._operation = operation;
		}
	}
}
