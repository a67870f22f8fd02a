using System.Runtime.InteropServices;

namespace Lanlavik.IO
{
    /// <summary>A folder in the new file system image (IMAPI2FS); its members are reached through IDispatch.</summary>
    [ComImport]
    [Guid("2C941FDC-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFsiDirectoryItem
    {
        /// <summary>Adds a file to the folder, its content read from the stream.</summary>
        [DispId(31)]
        void AddFile(string path, [MarshalAs(UnmanagedType.Interface)] object fileData);

        /// <summary>Adds the content of a folder of the disk, with the folder itself when asked.</summary>
        [DispId(32)]
        void AddTree(string sourceDirectory, bool includeBaseDirectory);
    }

    /// <summary>The file systems of a disc image.</summary>
    [System.Flags]
    public enum FsiFileSystems
    {
        FsiFileSystemNone = 0,
        FsiFileSystemISO9660 = 1,
        FsiFileSystemJoliet = 2,
        FsiFileSystemUDF = 4,
        FsiFileSystemUnknown = 0x40000000,
    }
}
