using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lanlavik.Data
{
    /// <summary>
    /// Écrit des lignes de données dans un flux, colonne par colonne selon une description de
    /// colonnes : <see cref="Append"/> commence une ligne, l'indexeur fixe ses valeurs et
    /// <see cref="Post"/> l'écrit. Le flux se relit par un <see cref="DataContainerReader"/>.
    /// </summary>
    public class DataContainer
    {
        private readonly Stream _stream;
        private readonly BinaryFormatter _formatter = new BinaryFormatter();
        private readonly int _columnCount;
        private object[] _currentRow;

        /// <summary>Initialise le conteneur et écrit l'en-tête (noms et types des colonnes).</summary>
        public DataContainer(Stream stream, ColumnDescriptionCollection columnDescriptions)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (columnDescriptions == null)
            {
                throw new ArgumentNullException("columnDescriptions");
            }
            _stream = stream;
            _columnCount = columnDescriptions.Count;
            string[] names = new string[_columnCount];
            string[] types = new string[_columnCount];
            for (int i = 0; i < _columnCount; i++)
            {
                names[i] = columnDescriptions[i].ColumnName;
                types[i] = columnDescriptions[i].GetRealType().AssemblyQualifiedName;
            }
            _formatter.Serialize(_stream, names);
            _formatter.Serialize(_stream, types);
        }

        /// <summary>Commence une nouvelle ligne.</summary>
        public void Append()
        {
            _currentRow = new object[_columnCount];
        }

        /// <summary>Valeur d'une colonne de la ligne en cours.</summary>
        public object this[int index]
        {
            get { return CurrentRow[index]; }
            set { CurrentRow[index] = value; }
        }

        private object[] CurrentRow
        {
            get
            {
                if (_currentRow == null)
                {
                    throw new InvalidOperationException("Append must be called before setting values.");
                }
                return _currentRow;
            }
        }

        /// <summary>Écrit la ligne en cours dans le flux.</summary>
        public void Post()
        {
            _formatter.Serialize(_stream, CurrentRow);
            _currentRow = null;
        }
    }
}
