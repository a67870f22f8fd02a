namespace Lanlavik.Data
{
    /// <summary>
    /// Condition to write text field delimitor.
    /// </summary>
    public enum TextFieldDelimitorWritingCondition
    {
        /// <summary>
        /// Write delimitor always.
        /// </summary>
        Always = 0,

        /// <summary>
        /// Write delimitor only if needed
        /// </summary>
        OnlyAmbigous = 1,
    }
}
