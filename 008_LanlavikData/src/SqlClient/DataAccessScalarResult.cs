/*
 * Stores the raw object returned by ExecuteScalar and offers typed views of it. Each view returns
 * null for null or DBNull, converts the few types it accepts, and throws NotSupportedException for
 * any other type.
 */
namespace Lanlavik.Data.SqlClient
{
	using System;
	using System.Globalization;
	using Lanlavik.Data;

	public class DataAccessScalarResult : DataAccessResultBase
	{
		public DataAccessScalarResult(BusinessResult br)
			: base(br)
		{
		}

		/// <summary>
		/// Null when the query returned no rows; DBNull when the first column held SQL NULL.
		/// </summary>
		public Object CommandResult { get; set; }

		/// <summary>
		/// Accepts only a boxed int; a boxed long or short throws instead of being converted.
		/// </summary>
		public int? CommandResultAsInt {
			get {
				if (CommandResult == null || CommandResult is DBNull) {
					return null;
				} else if (CommandResult is int) {
					return (int)CommandResult;
				} else {
					throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "int"));
				}
			}
		}


		public double? CommandResultAsDouble {
			get {
				if (CommandResult == null || CommandResult is DBNull) {
					return null;
				} else if (CommandResult is double) {
					return (double)CommandResult;
				} else if (CommandResult is decimal) {
					return Convert.ToDouble(CommandResult, CultureInfo.CurrentCulture);
				} else {
					throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "double"));
				}
			}
		}

		/// <summary>
		/// Accepts decimal, and double through Convert.ToDecimal, which throws OverflowException
		/// for doubles outside decimal's range.
		/// </summary>
		public Decimal? CommandResultAsDecimal {
			get {
				if (CommandResult == null || CommandResult is DBNull) {
					return null;
				} else if (CommandResult is decimal) {
					return (decimal)CommandResult;
				} else if (CommandResult is double) {
					return Convert.ToDecimal(CommandResult, CultureInfo.CurrentCulture);
				} else {
					throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "Decimal"));
				}
			}
		}

		/// <summary>
		/// Only string results are returned; other types are not stringified and throw.
		/// </summary>
		public string CommandResultAsString {
			get {
				if (CommandResult == null || CommandResult is DBNull) {
					return null;
				} else if (CommandResult is string) {
					return CommandResult == null ? null : CommandResult.ToString();
				} else {
					throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "string"));
				}
			}
		}

		/// <summary>
		/// Accepts only a boxed DateTime.
		/// </summary>
		public DateTime? CommandResultAsDateTime {
			get {
				if (CommandResult == null || CommandResult is DBNull) {
					return null;
				} else if (CommandResult is DateTime) {
					return (DateTime)CommandResult;
				} else {
					throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", this.CommandResult.GetType().Name, "DateTime"));
				}
			}
		}

		/// <summary>
		/// Accepts only a boxed Guid.
		/// </summary>
		public Guid? CommandResultAsGuid {
			get {
				if (CommandResult == null || CommandResult is DBNull) {
					return null;
				} else if (CommandResult is Guid) {
					return (Guid)CommandResult;
				} else {
					throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "Unsupported cast from type '{0}' to type '{1}'", CommandResult.GetType().Name, "Guid"));
				}
			}
		}


		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
		}
	}
}
