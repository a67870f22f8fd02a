using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Type de la valeur d'une colonne de données.
    /// </summary>
    [DataContract]
    public enum ColumnType
    {
        [EnumMember] String,
        [EnumMember] AnsiString,
        [EnumMember] Integer,
        [EnumMember] Long,
        [EnumMember] Byte,
        [EnumMember] Boolean,
        [EnumMember] Date,
        [EnumMember] DateTimeOffset,
        [EnumMember] Decimal,
        [EnumMember] Double,
        [EnumMember] Single,
        [EnumMember] Guid,
        [EnumMember] Enum,
        [EnumMember] ByteArray,
        /// <summary>Entité fille unique.</summary>
        [EnumMember] Reference,
        /// <summary>Collection d'entités filles.</summary>
        [EnumMember] CollectionObjects,
        /// <summary>Collection de valeurs.</summary>
        [EnumMember] CollectionValues,
        /// <summary>Lecteur de données imbriqué.</summary>
        [EnumMember] DataReader,
    }
}
