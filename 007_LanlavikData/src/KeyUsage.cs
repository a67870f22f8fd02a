namespace Lanlavik.Data
{
    /// <summary>
    /// Explains the purpose of a key property
    /// </summary>
    public enum KeyUsage
    {
        /// <summary>
        /// Technical key
        /// </summary>
        Technical = 0,

        /// <summary>
        /// Business logical key
        /// </summary>
        Business = 1
    }
}
