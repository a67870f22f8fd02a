namespace Lanlavik.Data.SqlClient.FullText
{
    /// <summary>
    /// Enumerated constant indicating how the population should start and what restarts
    /// a full population once the process has started.
    /// </summary>
    public enum StartPopulationMode
    {
        /// <summary>
        /// This population is never affected by future transactions.
        /// </summary>
        Full,

        /// <summary>
        /// It automatically starts an incremental population after replaying the log.
        /// </summary>
        Incremental,

        /// <summary>
        /// It automatically starts an update population after replaying the log.
        /// </summary>
        Update
    }
}
