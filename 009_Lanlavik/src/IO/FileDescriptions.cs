using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace Lanlavik.IO {
    /// <summary>
    /// Describes a file opened by path or as a stream. The constructors only set defaults for
    /// ContentType, IsSigned and PageCount and leave the page list empty; these have internal
    /// setters.
    /// </summary>
    public class FileDescriptions {
        /// <summary>
        /// Contient les tailles de chaques pages du document.
        /// </summary>
        internal List<Rect> _pagesSize;

        /// <summary>
        /// Indique si le fichier a été ouvert en tant que Stream.
        /// </summary>
        public bool IsStream {
            get;
            internal set;
        }

        /// <summary>
        /// Chemin d'origine du fichier : Indique le chemin d'origine du fichier et on cas de Stream
        /// essaie de retrouver un chemin.
        /// </summary>
        public string OriginalPath {
            get;
            internal set;
        }

        /// <summary>
        /// Nom du fichier.
        /// </summary>
        public string Name {
            get;
            internal set;
        }

        /// <summary>
        /// Chemin du répertoire du document.
        /// </summary>
        public string DirectoryName {
            get;
            internal set;
        }

        /// <summary>
        /// Chemin complet du fichier.
        /// </summary>
        public string FullPath {
            get;
            internal set;
        }

        /// <summary>
        /// Indique si le document existe toujours.
        /// </summary>
        public bool Exists {
            get;
            internal set;
        }

        /// <summary>
        /// Indique si le document est en readonly.
        /// </summary>
        public bool IsReadOnly {
            get;
            internal set;
        }

        /// <summary>
        /// Type du Contenu.
        /// </summary>
        public FileContentTypes ContentType {
            get;
            internal set;
        }

        /// <summary>
        /// Indique si le document est signé.
        /// </summary>
        public bool IsSigned {
            get;
            internal set;
        }

        /// <summary>
        /// Nombre de Page du document.
        /// </summary>
        public int PageCount {
            get;
            internal set;
        }

        /// <summary>
        /// Taille des pages
        /// </summary>
        public ReadOnlyCollection<Rect> PagesSize {
            get {
                // A new wrapper is created on each call. It views _pagesSize, so later changes to
                // the list show through it.
                return new ReadOnlyCollection<Rect>(_pagesSize);
            }
        }

        /// <summary>
        /// Initialisation d'un nouveau FileDescriptions.
        /// </summary>
        /// <param name="fileName">Nom du fichier</param>
        public FileDescriptions(string fileName) {
            IsStream = false;
            OriginalPath = fileName;
            Name = Path.GetFileName(OriginalPath);
            // A null or malformed fileName throws here. Exists and IsReadOnly are taken once, at
            // construction.
            FileInfo fi = new FileInfo(OriginalPath);
            DirectoryName = fi.DirectoryName;
            FullPath = fi.FullName;
            Exists = fi.Exists;
            IsReadOnly = fi.IsReadOnly;
            ContentType = FileContentTypes.Unknown;
            IsSigned = false;
            // -1 marks a page count that is not yet known.
            PageCount = -1;
            _pagesSize = new List<Rect>();
        }

        public FileDescriptions(Stream stream) {
            if (stream == null) {
                throw new ArgumentNullException("stream", "Stream cann't be void!");
            }
            IsStream = true;
            // Only a FileStream carries a path. For other streams the path properties stay null,
            // and Exists and IsReadOnly stay false.
            FileStream fs = stream as FileStream;
            if (fs != null) {
                OriginalPath = fs.Name;
                Name = Path.GetFileName(OriginalPath);
                FileInfo fi = new FileInfo(OriginalPath);
                DirectoryName = fi.DirectoryName;
                FullPath = fi.FullName;
                Exists = fi.Exists;
                IsReadOnly = fi.IsReadOnly;
            }
            ContentType = FileContentTypes.Unknown;
            IsSigned = false;
            PageCount = -1;
            _pagesSize = new List<Rect>();
        }
    }
}
