using System.Data;

namespace Lanlavik.Data
{
    /// <summary>
    /// Écrit des enregistrements dans une destination de données.
    /// </summary>
    public interface IDataWriter
    {
        /// <summary>Fixe le schéma des enregistrements à écrire.</summary>
        void SetSchemaTable(DataTable schemaTable);
        /// <summary>Ajoute un enregistrement.</summary>
        void Append(IDataRecord record);
        /// <summary>Termine l'écriture.</summary>
        void Close();
    }
}
