using System.Data;
using System.Diagnostics.CodeAnalysis;

#if Framework4
#endif
namespace Lanlavik.Data
{
    /// <summary>
    /// Classe DataCopy.
    /// </summary>
    /// <remarks>Gère la copie de données</remarks>
    public class DataCopy
    {
        private IDataReader _reader;
        
        private IDataWriter _writer;

        ///<summary>
        /// Propriété Writer.
        ///</summary>
        /// <value>L'objet IDataWriter d'écriture</value>
        /// <returns>L'objet qui va servir écrire</returns>
        public IDataWriter Writer
        {
            get { return _writer; }
            set { _writer = value; }
        }

        ///<summary>
        /// Propriété Reader.
        ///</summary>
        /// <value>L'objet IDataReader de lecture</value>
        /// <returns>L'objet qui va servir lire</returns>
        public IDataReader Reader
        {
            get { return _reader; }
            set { _reader = value; }
        }
        /// <summary>
        /// Méthode Execute.
        /// </summary>
        /// <remarks>Exécute la copie</remarks>
        public void Execute()
        {
            Execute(null);
        }
        /// <summary>
        /// Méthode Execute.
        /// </summary>
        /// <remarks>Exécute la copie</remarks>
        public void Execute(string id)
        {
            try
            {
                do
                {
                    if (_reader.Read())
                    {
                        DataTable schemaTable = _reader.GetSchemaTable();
                        if (id != null)
                        {
                            schemaTable.TableName = id;
                        }
                        _writer.SetSchemaTable(schemaTable);
                        do
                        {
                            _writer.Append(_reader);
                        } while (_reader.Read());
                    }
                } while (_reader.NextResult());
            }
            finally
            {
                _reader.Close();
            }
        }
    }
}
