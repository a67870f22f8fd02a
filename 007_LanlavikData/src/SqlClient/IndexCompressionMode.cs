namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Enumerated constant indicating row and page compression.
    /// </summary>
    public enum IndexCompressionMode
    {
        /// <summary>
        /// Page is used as a indexing mode.
        /// </summary>
        Page,

        /// <summary>
        /// Row is used as a indexing mode.
        /// </summary>
        Row,

        /// <summary>
        /// Indexes cannot be compressed.
        /// </summary>
        None
    }
}
