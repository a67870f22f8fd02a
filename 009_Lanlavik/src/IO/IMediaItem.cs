/*
 * Media item with a path and on-disc size that can be added to a directory item.
 */
using System;

namespace Lanlavik.IO
{
    interface IMediaItem
    {
        string Path { get; }

        Int64 SizeOnDisc { get; }

        bool AddToFileSystem(IFsiDirectoryItem rootItem);
    }
}
