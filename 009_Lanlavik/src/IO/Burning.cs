using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Lanlavik.IO.Imapi;

namespace Lanlavik.IO
{
    /// <summary>
    /// Lists the files and folders to burn and measures them.
    /// </summary>
    public interface IBurningBase
    {
        void AddFile(string fileName, Collection<object> listItems);

        void AddFolder(string path, Collection<object> listItems);

        long GetTotalMediaSize(Collection<object> listItems);
    }

    /// <summary>
    /// What a burning progress report carries.
    /// </summary>
    public class BurnData
    {
        public string Task { get; set; }

        public long ElapsedTime { get; set; }

        public long RemainingTime { get; set; }

        public long TotalTime { get; set; }

        public int PercentComplete { get; set; }
    }

    /// <summary>
    /// A disc burner: detects the media of a drive, burns the listed files on it, and reports its progress, its end
    /// and its errors.
    /// </summary>
    public abstract class BurningBase
    {
        private static IBurningBase _burningBase;
        private readonly Collection<object> _items = new Collection<object>();

        /// <summary>
        /// The helper listing and measuring the files to burn.
        /// </summary>
        public static IBurningBase Current
        {
            get { return _burningBase; }
        }

        public static void RegisterBurningBase(IBurningBase burningBase)
        {
            _burningBase = burningBase;
        }

        public event ProgressChangedEventHandler BurningProgress;

        public event RunWorkerCompletedEventHandler Burned;

        public event ErrorEventHandler ActionError;

        /// <summary>
        /// The files and folders to burn (IMediaItem).
        /// </summary>
        public Collection<object> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The type of the media found by DetectMedia.
        /// </summary>
        public IMAPI_MEDIA_PHYSICAL_TYPE CurrentMedia { get; protected set; }

        /// <summary>
        /// The free bytes of the media found by DetectMedia.
        /// </summary>
        public long CurrentTotalDiscSize { get; protected set; }

        public bool IsRewritable { get; protected set; }

        /// <summary>
        /// Whether the drive ("E:\") is a disc burner.
        /// </summary>
        public abstract bool IsBurnableMedia(string drive);

        public abstract void DetectMedia(string drive);

        /// <summary>
        /// Burns the listed items on the drive; Burned is raised at the end (result 0 on success).
        /// </summary>
        public abstract void BurnOn(string drive, bool verify);

        public void AddFile(string fileName)
        {
            RequireBurningBase().AddFile(fileName, _items);
        }

        public void AddFolder(string path)
        {
            RequireBurningBase().AddFolder(path, _items);
        }

        public long GetTotalMediaSize()
        {
            return RequireBurningBase().GetTotalMediaSize(_items);
        }

        protected void OnBurningProgress(BurnData data)
        {
            BurningProgress?.Invoke(this, new ProgressChangedEventArgs(data.PercentComplete, data));
        }

        protected void OnBurned(int result, Exception error)
        {
            Burned?.Invoke(this, new RunWorkerCompletedEventArgs(result, error, false));
        }

        protected void OnActionError(Exception error)
        {
            ActionError?.Invoke(this, new ErrorEventArgs(error));
        }

        private static IBurningBase RequireBurningBase()
        {
            if (_burningBase == null)
            {
                throw new InvalidOperationException("No burning base is registered.");
            }

            return _burningBase;
        }
    }

    /// <summary>
    /// The burner of the application: an instance of the registered burner type, made on first use; null when no
    /// type is registered or the burner cannot be made (no IMAPI2 off Windows).
    /// </summary>
    public static class BurningManager
    {
        private static Type _realBurningBaseType;
        private static BurningBase _burning;

        public static void RegisterRealBurningBaseType(Type burningType)
        {
            Requires.NotNull(burningType, nameof(burningType));
            _realBurningBaseType = burningType;
            _burning = null;
        }

        public static BurningBase Burning
        {
            get
            {
                if (_burning == null && _realBurningBaseType != null)
                {
                    try
                    {
                        _burning = (BurningBase)Activator.CreateInstance(_realBurningBaseType);
                    }
                    catch (Exception exception)
                    {
                        Diagnostics.Trace.Write(exception, "BurningManager: no burner", Diagnostics.TraceLevel.Verbose);
                        _realBurningBaseType = null;
                    }
                }

                return _burning;
            }
        }
    }

    /// <summary>
    /// A file to burn.
    /// </summary>
    public class FileItem : IMediaItem
    {
        public FileItem(string path)
        {
            Requires.NotNullOrEmpty(path, nameof(path));
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// The size taken on disc, in whole 2048-byte sectors.
        /// </summary>
        public long SizeOnDisc
        {
            get { return MediaItemHelper.RoundToSectors(new FileInfo(Path).Length); }
        }

        public bool AddToFileSystem(IFsiDirectoryItem rootItem)
        {
            dynamic root = rootItem;
            dynamic stream = MediaItemHelper.CreateStream(Path);
            root.AddFile(System.IO.Path.GetFileName(Path), stream);
            return true;
        }
    }

    /// <summary>
    /// A folder to burn, with its whole content.
    /// </summary>
    public class DirectoryItem : IMediaItem
    {
        public DirectoryItem(string path)
        {
            Requires.NotNullOrEmpty(path, nameof(path));
            Path = path;
        }

        public string Path { get; private set; }

        public long SizeOnDisc
        {
            get
            {
                long size = 0;
                foreach (string file in Directory.GetFiles(Path, "*", SearchOption.AllDirectories))
                {
                    size += MediaItemHelper.RoundToSectors(new FileInfo(file).Length);
                }

                return size;
            }
        }

        public bool AddToFileSystem(IFsiDirectoryItem rootItem)
        {
            dynamic root = rootItem;
            root.AddTree(Path, true);
            return true;
        }
    }

    internal static class MediaItemHelper
    {
        internal const int SectorSize = 2048;

        internal static long RoundToSectors(long length)
        {
            return (length + SectorSize - 1) / SectorSize * SectorSize;
        }

        /// <summary>
        /// An IStream over the file (shlwapi, Windows only).
        /// </summary>
        internal static object CreateStream(string path)
        {
            System.Runtime.InteropServices.ComTypes.IStream stream;
            int result = NativeMethods.SHCreateStreamOnFileW(path, 0, out stream);
            if (result != 0)
            {
                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(result);
            }

            return stream;
        }

        private static class NativeMethods
        {
            [System.Runtime.InteropServices.DllImport("shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, PreserveSig = true)]
            internal static extern int SHCreateStreamOnFileW(string fileName, uint mode, out System.Runtime.InteropServices.ComTypes.IStream stream);
        }
    }
}
