using System;
using System.Collections;
using System.Text;
using Lanlavik.IO;
using BaseConverter=Lanlavik.BaseConverter;
using static Lanlavik.DateHelper;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// Class for encrypted license keys.
    /// </summary>
    public abstract class BaseKey
    {
        /// <summary>
        /// Day zero for EncodeDate and DecodeDate. Changing it shifts every date already encoded in
        /// issued keys.
        /// </summary>
        private static readonly DateTime refDate = new DateTime(2012, 1, 1);

        /// <summary>
        /// Key and Check must use the same seed, or every issued key fails the check.
        /// </summary>
        private const int _hashControlSeed = 17;

        /// <summary>
        /// Convert the license key object to byte array.
        /// </summary>
        /// <returns></returns>
        protected abstract byte[] ToArray();

        /// <summary>
        /// Retrieve the values from a byte array.
        /// </summary>
        /// <param name="key"></param>
        protected abstract void FromArray(byte[] key);

        /// <summary>
        /// Retrieve a key object based on its base 32 encoded value 
        /// </summary>
        /// <param name="key">Key object initialized with the decoded value</param>
        /// <param name="encodedKey">Base 32 encoded license key</param>
        public static T GetKey<T>(out T key, byte[] encodedKey) where T : BaseKey, new()
        {
            // The out parameter and the return value are the same object.
            key = Activator.CreateInstance<T>();

            // Decode the key byte array from base 32
            var keyBytes = Lanlavik.BaseConverter.FromBase32Buffer(encodedKey);

            // Decrypt the key byte aray
            var clearBytes = key.Uncrypt(keyBytes);

            // Initialize the key object with the clear version of the byte array
            key.FromArray(clearBytes);

            return key;
        }

        protected virtual byte[] Crypt()
        {
            var keyBytes = ToArray();
            var cryptedKey = CryptKey.Crypt(keyBytes);
            return cryptedKey;
        }

        protected virtual byte[] Uncrypt(byte[] key)
        {
            var data = CryptKey.UnCrypt(key);
            return data;
        }

        /// <summary>
        /// Compute the base 32 encoded value of the license key.
        /// </summary>
        public virtual byte[] Key()
        {
            var keyBytes = Crypt();


            // The last byte of the encrypted buffer is overwritten with a hash of all preceding
            // bytes. ToArray must therefore leave its final byte free. InstallKey fills bytes 0 to
            // 8 of 10 and leaves byte 9 for this.
            var controlBytes = new byte[keyBytes.Length - 1];
            Array.Copy(keyBytes, controlBytes, keyBytes.Length - 1);


            keyBytes[keyBytes.Length - 1] = new PearsonHash().ComputeHash(controlBytes, _hashControlSeed);

            return Lanlavik.BaseConverter.ToBase32Buffer(keyBytes);
        }

        /// <summary>
        /// Check the validity of a license key
        /// </summary>
        /// <param name="key">License key to check</param>
        public static bool Check(byte[] key)
        {
            // Verifies only the control byte; nothing is decrypted. Any exception, such as an
            // empty buffer or invalid base 32, gives false.
            try
            {
                var encryptedKey = Lanlavik.BaseConverter.FromBase32Buffer(key);
                var hashControlKey = encryptedKey[encryptedKey.Length - 1];
                var controlBytes = new byte[encryptedKey.Length - 1];
                Array.Copy(encryptedKey, 0, controlBytes, 0, encryptedKey.Length - 1);

                var computedHashControle = new PearsonHash().ComputeHash(controlBytes, _hashControlSeed);

                return hashControlKey == computedHashControle;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        // Encoded for 24 bits
        internal static byte[] EncodeVersion(Version version)
        {
            var versionCodee = new byte[3];
            // Major is stored from bit 17, minor in bits 10 to 16, and build in bits 0 to 9. Only
            // the low three bytes are kept. Example: 2.3.5 gives 262144 + 3072 + 5 = 265221 =
            // 0x040C05, stored as 05 0C 04. Minor above 127 or build above 1023 spill into the
            // next field. Revision is dropped.
            int iVer = version.Major << 17;
            iVer += version.Minor << 10;
            iVer += version.Build;
            Array.Copy(BitConverter.GetBytes(iVer), 0, versionCodee, 0, 3);
            return versionCodee;
        }

        // Encoded on 24 bits
        internal static Version DecodeVersion(byte[] data)
        {
            var data2 = new byte[4];
            // The fourth byte stays zero, so the decoded integer is never negative.
            Array.Copy(data, 0, data2, 0, 3);
            var iVer = BitConverter.ToInt32(data2, 0);
            var major = iVer >> 17;
            iVer -= major << 17;


            var minor = iVer >> 10;
            iVer -= minor << 10;
            var build = iVer;

            return new Version(major, minor, build);
        }

        // Encoded on 16 bits
        internal static short EncodeDate(DateTime? date)
        {
            if (date.HasValue)
            {
                // Stores whole days since refDate, rounded by Convert.ToInt16. Example: 31 January
                // 2012 gives 30. Dates before refDate, or more than 16383 days after it, end in an
                // OverflowException. refDate itself encodes to 0, the same value used for null.
                var span = date.Value.Subtract(refDate);

                //Soustraction des deux dates
                var nb = span.TotalDays;
                int iVer = Convert.ToInt16(nb);

                //L'objectif est de compresser le nombre d'octets pour une date en 2 octets.
                //Nous savons que les 2 octets de poids fort ne seront jamais utilisés, étant donné le nombre de jours depuis la date de base.
                //Afin de faciliter la décompression d'une date, nous retirons du tableau d'octets les 2 bits de poids fort afin de les définir à 0
                var bits = new BitArray(BitConverter.GetBytes(iVer));

                bits.Length = 16;

                if (bits[14] || bits[15])
                    throw new OverflowException("Encodage de cette date impossible");

                bits.Set(14, false);
                bits.Set(15, false);

                var b = new byte[2];
                bits.CopyTo(b, 0);

                return BitConverter.ToInt16(b, 0);
            }
            // A missing date is encoded as 0.
            return 0;
        }

        // Encoded on 16 bits
        internal static DateTime? DecodeDate(short encodedDate)
        {
            if (encodedDate == 0)
            {
                return null;
            }
            int dateCode = encodedDate;
            return refDate.Add(TimeSpan.FromDays(dateCode));
        }

        /// <summary>
        /// Concatenates the ASCII bytes of all parts. The initial one-byte array is resized away by
        /// the first part. With no parts, a single zero byte is returned.
        /// </summary>
        public static byte[] FromStrings(params string[] parts)
        {
            var key = new byte[1];
            var keyLength = 0;
            var offset = 0;
            foreach (var part in parts)
            {
                var buffer = Encoding.ASCII.GetBytes(part);
                offset = keyLength;
                keyLength += buffer.Length;
                Array.Resize(ref key, keyLength);
                Array.ConstrainedCopy(buffer, 0, key, offset, buffer.Length);
            }

            return key;
        }

        public static string[] ToStrings(byte[] binaryKey, int partLength)
        {
            var parts = new string[binaryKey.Length / partLength + (binaryKey.Length % partLength)];
            var i = 0;
            // Each slice reads partLength bytes. The key length should be a multiple of
            // partLength, or the last GetString reads past the end and throws.
            for (var offset = 0; offset < binaryKey.Length; offset += partLength, i++)
                parts[i] = Encoding.ASCII.GetString(binaryKey, offset, partLength);
            return parts;
        }

        public static string[] ToStrings(byte[] binaryKey)
        {
            return ToStrings(binaryKey, 4);
        }
        public static bool CompareByteArrays(byte[] array1, byte[] array2)
        {
            return FilesCompare.CompareByteArrays(array1, array2);
        }
    }
}
