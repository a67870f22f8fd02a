/*
 * Common base for command results: it keeps the business result passed in and a violation list
 * that starts empty and is filled through the exposed collection. Any entry makes
 * HasDataAccessViolations true.
 */
using System.Collections.ObjectModel;

namespace Lanlavik.Data.SqlClient
{
	public abstract class DataAccessResultBase : DisposableBase
	{
		private readonly Collection<DataAccessViolation> _violations;

		private readonly BusinessResult _br;

		public DataAccessResultBase(BusinessResult br)
		{
			_br = br;
			_violations = new Collection<DataAccessViolation>();
		}

		public Collection<DataAccessViolation> Violations
		{
			get
			{
				return _violations;
			}
		}

		public bool HasDataAccessViolations
		{
			get
			{
				return Violations.Count > 0;
			}
		}

		public BusinessResult BusinessResult
		{
			get
			{
				return _br;
			}
		}
	}
}
