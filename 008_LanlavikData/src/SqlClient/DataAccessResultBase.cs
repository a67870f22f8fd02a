using System.Collections.ObjectModel;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Base class for results returned by DataAccess commands.
	/// </summary>
	public abstract class DataAccessResultBase : DisposableBase
	{
		#region Private Variables

		/// <summary>
		/// Created once in the constructor and never replaced, so a caller holding this reference
		/// sees later additions.
		/// </summary>
		private readonly Collection<DataAccessViolation> _violations;

        /// <summary>
        /// May be null. It is stored as given and returned unchanged by BusinessResult.
        /// </summary>
        private readonly BusinessResult _br = null;
		#endregion

		#region Public Properties

        /// <summary>
        /// Constructeur utilisant une BusinessResult.
        /// </summary>
        public DataAccessResultBase(BusinessResult br)
        {
            _br = br;
            _violations = new Collection<DataAccessViolation>();
        }

		/// <summary>
		/// Gets the Validity verification errors collection.
		/// </summary>
		public Collection<DataAccessViolation> Violations
		{
			get
			{
				return _violations;
			}
		}

		/// <summary>
		/// Checks whether the result is in a Violation state.
		/// </summary>
		public bool HasDataAccessViolations
		{
			get
			{
				// True as soon as one violation is added. An empty collection means no violation.
				return Violations.Count != 0;
			}
		}

        /// <summary>
        /// Gets BusinessResult.
        /// </summary>
        public BusinessResult BusinessResult
	    {
           get
                {
                    return _br;
                }
        }
		#endregion
	}
}
