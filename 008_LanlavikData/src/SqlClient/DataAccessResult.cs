namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Default result returned by DataAccess commands.
    /// </summary>
    public class DataAccessResult : DataAccessResultBase
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataAccessResult(BusinessResult br) : base(br) { }

        #endregion

        #region Public Methods

		/// <summary>
		/// Managed ressources release (managed).
		/// </summary>
		protected override void DisposeManagedResources()
		{
            // Holds no extra resources, so disposal is left entirely to the base class.
            base.DisposeManagedResources();
		}

		#endregion
    }
}
