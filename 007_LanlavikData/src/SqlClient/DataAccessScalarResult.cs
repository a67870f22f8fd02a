/*
 * Holds the single value a scalar command returned and offers typed views of it. Each accessor
 * maps null or DBNull to null and unboxes an exact type match. Any other type throws
 * NotSupportedException naming both types. Only double and decimal convert into each other.
 */
using System;
using System.Globalization;

namespace Lanlavik.Data.SqlClient
{
	public class DataAccessScalarResult : DataAccessResultBase
	{
		public object CommandResult { get; set; }

		public DataAccessScalarResult(BusinessResult br)
			: base(br)
		{
		}

		public int? CommandResultAsInt
		{
			get
			{
				if (CommandResult == null || CommandResult is DBNull)
				{
					return null;
				}
				// The test is on the boxed runtime type, so a boxed long such as 5L fails it and
				// throws even though the number fits in an int.
				if (CommandResult is int)
				{
					return (int)CommandResult;
				}
				// The message uses the runtime type name, e.g. "Int64" for a long or "Decimal" for
				// a decimal.
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "int"));
			}
		}

		public double? CommandResultAsDouble
		{
			get
			{
				if (CommandResult == null || CommandResult is DBNull)
				{
					return null;
				}
				if (CommandResult is double)
				{
					return (double)CommandResult;
				}
				// Decimal 1.5m becomes 1.5; decimals with more significant digits than a double
				// holds are rounded.
				if (CommandResult is decimal)
				{
					return Convert.ToDouble(CommandResult, CultureInfo.CurrentCulture);
				}
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "double"));
			}
		}

		public decimal? CommandResultAsDecimal
		{
			get
			{
				if (CommandResult == null || CommandResult is DBNull)
				{
					return null;
				}
				if (CommandResult is decimal)
				{
					return (decimal)CommandResult;
				}
				// Convert.ToDecimal throws OverflowException for a double outside decimal's range,
				// such as 1e30, and for NaN or infinity.
				if (CommandResult is double)
				{
					return Convert.ToDecimal(CommandResult, CultureInfo.CurrentCulture);
				}
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "Decimal"));
			}
		}

		public string CommandResultAsString
		{
			get
			{
				if (CommandResult == null || CommandResult is DBNull)
				{
					return null;
				}
				if (CommandResult is string)
				{
					return (string)CommandResult;
				}
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "string"));
			}
		}

		public DateTime? CommandResultAsDateTime
		{
			get
			{
				if (CommandResult == null || CommandResult is DBNull)
				{
					return null;
				}
				if (CommandResult is DateTime)
				{
					return (DateTime)CommandResult;
				}
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "DateTime"));
			}
		}

		public Guid? CommandResultAsGuid
		{
			get
			{
				if (CommandResult == null || CommandResult is DBNull)
				{
					return null;
				}
				if (CommandResult is Guid)
				{
					return (Guid)CommandResult;
				}
				throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "Guid"));
			}
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
		}
	}
}
