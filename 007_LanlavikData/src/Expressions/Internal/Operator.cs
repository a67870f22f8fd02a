/*
 * Abstract base for every operator. Each instance keeps its OperatorType and, when constructed,
 * stores itself in a static dictionary under that type, so GetOperatorFromType returns the last
 * instance built for a type. Implicit conversions to and from OperatorType go through
 * OperatorConverter.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Lanlavik.Data.Expressions.Internal
{
	[TypeConverter(typeof (OperatorConverter))]
	internal abstract class Operator
	{
		#region Static data members

		/// <summary>
		/// Le tampon qui stocke les opérateurs créés.
		/// </summary>
		private static Dictionary<OperatorType, Operator> _buffer = new Dictionary<OperatorType, Operator>();

		#endregion
		#region Operator data members

		/// <summary>
		/// Le type d'opérateur.
		/// </summary>
		private readonly OperatorType _operatorType;

		#endregion

		#region Operator methods

		public static implicit operator OperatorType(Operator op)
		{
			return OperatorConverter.ConvertToEnum(op);
		}

		public static implicit operator Operator(OperatorType op)
		{
			return OperatorConverter.ConvertFromEnum(op);
		}

		internal static Operator GetOperatorFromType(OperatorType operatorType)
		{
			// Throws KeyNotFoundException until an operator of that type has been constructed.
			return _buffer[operatorType];
		}

		#endregion

		internal OperatorType OperatorType
		{
			get { return _operatorType; }
		}

		protected Operator(OperatorType operatorType)
		{
			this._operatorType = operatorType;
			// Later instances of the same type replace earlier ones in the buffer rather than
			// failing.
			_buffer[_operatorType] = this;
		}
	}
}
