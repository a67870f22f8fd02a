using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Lanlavik.IO
{
    /// <summary>Un fichier à graver.</summary>
    public sealed class FileItem : IMediaItem
    {
        /// <summary>Taille d'un secteur de données d'un disque optique.</summary>
        internal const long SectorSize = 2048;

        public FileItem(string path)
        {
            Requires.NotNullOrEmpty(path, nameof(path));
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The file to burn doesn't exist.", path);
            }
            Path = path;
        }

        public string Path { get; }

        /// <summary>La place prise sur le disque : la taille arrondie au secteur.</summary>
        public long SizeOnDisc => RoundToSector(new FileInfo(Path).Length);

        public bool AddToFileSystem(IFsiDirectoryItem rootItem)
        {
            IStream stream = null;
            if (SHCreateStreamOnFile(Path, 0 /* STGM_READ */, ref stream) != 0 || stream == null)
            {
                return false;
            }
            rootItem.AddFile(System.IO.Path.GetFileName(Path), stream);
            return true;
        }

        internal static long RoundToSector(long length) => (length + SectorSize - 1) / SectorSize * SectorSize;

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern int SHCreateStreamOnFile(string pszFile, uint grfMode, ref IStream ppstm);
    }

    /// <summary>Un dossier à graver avec tout son contenu.</summary>
    public sealed class DirectoryItem : IMediaItem
    {
        public DirectoryItem(string path)
        {
            Requires.NotNullOrEmpty(path, nameof(path));
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("The folder to burn doesn't exist: " + path);
            }
            Path = path;
        }

        public string Path { get; }

        /// <summary>La place prise sur le disque : la somme des fichiers du dossier, chacun arrondi au secteur.</summary>
        public long SizeOnDisc
        {
            get
            {
                long size = 0;
                foreach (string file in Directory.GetFiles(Path, "*", SearchOption.AllDirectories))
                {
                    size += FileItem.RoundToSector(new FileInfo(file).Length);
                }
                return size;
            }
        }

        public bool AddToFileSystem(IFsiDirectoryItem rootItem)
        {
            rootItem.AddTree(Path, true);
            return true;
        }
    }
}
