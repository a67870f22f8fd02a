namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
    /// <summary>
    /// Handler called for a binary value.
    /// </summary>
    /// <param name="kind">The kind of value.</param>
    /// <param name="value">The value.</param>
    internal delegate void ValueHandler(BinaryBlockKind kind, object value);
}
