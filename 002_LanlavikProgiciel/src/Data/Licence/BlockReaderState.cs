/*
 * Pairs a block kind with a count of the values read in it; TextLicenceReader.ToHumanText stacks
 * these so the count can resume after a nested block closes.
 */
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence
{
    class BlockReaderState
    {
        internal BlockReaderState(BinaryBlockKind kind, int currentLine)
        {
            BlockKind = kind;
            CurrentLine = currentLine;
        }

        internal int CurrentLine { get; set; }

        internal BinaryBlockKind BlockKind { get; set; }
    }
}
