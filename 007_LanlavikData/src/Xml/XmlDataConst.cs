using System.Xml;
using Lanlavik.Data;

namespace Lanlavik.Data.Xml
{
    /// <summary>
    /// fichier constant pour le package XML
    /// </summary>
    public static class XmlDataConst
    {
        /// <summary>
        /// Le nom des tableaux
        /// </summary>
        public const string EltTables = "TABLES";
        /// <summary>
        /// le nom des tables
        /// </summary>
        public const string EltTable = "TBL";
        /// <summary>
        /// le nom des enregistrements
        /// </summary>
        public const string EltRecord = "REC";
        /// <summary>
        /// le nom des entête des colonnes
        /// </summary>
        public const string EltColName = "ColumnsName";
        /// <summary>
        /// le nom des types des colonnes
        /// </summary>
        public const string EltColType = "ColumnsType";
        /// <summary>
        /// le nom des valeurs nulles
        /// </summary>
        public const string EltNull = "NULL";
    }
}
