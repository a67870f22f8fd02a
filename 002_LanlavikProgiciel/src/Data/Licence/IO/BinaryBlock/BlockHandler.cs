namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
    /// <summary>
    /// Handler called for a binary block.
    /// </summary>
    /// <param name="kind">The kind of block.</param>
    /// <param name="size">The size of block.</param>
    internal delegate void BlockHandler(BinaryBlockKind kind, int size);
}
