namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Indicate the database state
    /// </summary>
    public enum StateDataBase
    {
        /// <summary>
        /// Indicate the database is online.
        /// </summary>
        Online = 0,
        /// <summary>
        /// Indicate the database is restoring.
        /// </summary>
        Restoring = 1,
        /// <summary>
        /// Indicate the database is recovering (analysis phase, indicate database is rolling forward and rolling back,
        /// pages are being rolled back to Pending).
        /// </summary>
        Recovering = 2,
        /// <summary>
        /// Indicate the database is waiting for allocations
        /// </summary>
        RecoveryPending = 3,
        /// <summary>
        /// Indicate the database is suspect.
        /// </summary>
        Suspect = 4,
        /// <summary>
        /// Indicate the database is in emergency mode.
        /// </summary>
        Emergency = 5,
        /// <summary>
        /// Indicate the database is offline.
        /// </summary>
        Offline = 6,
        /// <summary>
        /// Indicate the database is being copied.
        /// </summary>
        Copying = 7
    }
}
