namespace Lanlavik.ServiceModel.Compression
{
    /// <summary>
    /// Specify compression algorithm
    /// </summary>
    public enum CompressionType
    {
        /// <summary>
        /// No compression
        /// </summary>
        None = 0,
        /// <summary>
        /// Use deflate algorithm
        /// </summary>
        Deflate = 1,
        /// <summary>
        /// Use g-zip compression
        /// </summary>
        GZip = 2
    }
}
