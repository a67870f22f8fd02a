/*
 * Tags the kinds of binary blocks used in licence IO; BlockHandler receives a kind with a size,
 * and ValueHandler receives a kind with a value.
 */
namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
    internal enum BinaryBlockKind
    {
        /// <summary>
        /// Zero marks a kind that was never set.
        /// </summary>
        Undefined = 0x00,

        /// <summary>
        /// Scalar value kinds are numbered 0x01 to 0x0e.
        /// </summary>
        Bool = 0x01,
        Int32 = 0x02,
        String = 0x03,
        ByteArray = 0x04,
        DateTime = 0x05,
        NullableDateTime = 0x06,
        Double = 0X07,
        Int64 = 0x08,
        Decimal = 0x09,
        NullableBool = 0x0a,
        NullableInt32 = 0x0b,
        NullableDouble = 0x0c,
        NullableInt64 = 0x0d,
        NullableDecimal = 0x0e,
        Unknown = 0xff,
        /// <summary>
        /// Structured kinds start at 0x100, above every scalar kind and Unknown (0xff), so the two
        /// ranges never overlap.
        /// </summary>
        Composite = 0x100,
        DataBlock = 0x101,
        Header = 0x102,
        ImmutableData = 0x103,
        MutableData = 0x104,
        SignedData = 0x105,
        CryptedData = 0x106,
        Modules = 0x107,
        Module = 0x108,
        ImmutableInternalLicenceInformation = 0x109,
        MutableInternalLicenceInformation = 0x10a,
        LicenceInformations = 0x10b,
        DomainDescription = 0x10c,
        Activities = 0x10d,
        Activity = 0x10e,
        Activation = 0x10f,
        LockingData = 0x110,
        TermsOfUse = 0x111,
        ActivationExpirationInformation = 0x112,
        Volumes = 0x113,
        Volume = 0x114,
        UsedVolumesInformations = 0x115,
        UsedVolumes = 0x116,
        UsedVolume = 0x117,
		PeriodicVolumesReporting = 0x118
    }
}
