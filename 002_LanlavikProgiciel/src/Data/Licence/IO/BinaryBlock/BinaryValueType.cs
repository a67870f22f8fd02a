namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
    /// <summary>
    /// Type prefix written before each value. The values equal those of <see cref="BinaryBlockKind"/>,
    /// which the reader uses to read them back.
    /// </summary>
    internal enum BinaryValueType
    {
        Null = BinaryBlockKind.Undefined,
        Bool = BinaryBlockKind.Bool,
        Int = BinaryBlockKind.Int32,
        String = BinaryBlockKind.String,
        ByteArray = BinaryBlockKind.ByteArray,
        DateTime = BinaryBlockKind.DateTime,
        DateTimeNull = BinaryBlockKind.NullableDateTime,
        Double = BinaryBlockKind.Double,
        Long = BinaryBlockKind.Int64,
        Decimal = BinaryBlockKind.Decimal,
        NullBool = BinaryBlockKind.NullableBool,
        NullInt = BinaryBlockKind.NullableInt32,
        NullDouble = BinaryBlockKind.NullableDouble,
        NullLong = BinaryBlockKind.NullableInt64,
        NullDecimal = BinaryBlockKind.NullableDecimal
    }
}
