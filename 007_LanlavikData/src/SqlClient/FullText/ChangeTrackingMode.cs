namespace Lanlavik.Data.SqlClient.FullText
{
    /// <summary>
    /// Enumerated constant indicating whether changes to the table are automatically recorded
    /// in a change-tracking index, what index will be used to identify each row in the table.
    /// </summary>
    public enum ChangeTrackingMode
    {
        /// <summary>
        /// Manual
        /// </summary>
        Manual,

        /// <summary>
        /// Auto
        /// </summary>
        Auto,

        /// <summary>
        /// Off
        /// </summary>
        Off
    }
}
