/*
 * Applies DES in CBC mode without padding to the first 8 bytes of a key buffer and leaves any
 * later bytes untouched. The key and IV are each derived once, at type initialisation, by
 * Pearson-hashing one fixed Guid with 8 seeds taken from the first 8 bytes of another Guid. This
 * yields 8 bytes each, matching the 64-bit key and block size. Crypt and UnCrypt write the
 * transformed block back into the array they receive and return that same array.
 */
using System;
using System.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    internal class CryptKey
    {
        private static readonly Guid[] randomData =
        {
            new Guid("{00000000-0000-0000-0000-000000000001}"),
            new Guid("{00000000-0000-0000-0000-000000000002}"),
            new Guid("{00000000-0000-0000-0000-000000000003}"),
            new Guid("{00000000-0000-0000-0000-000000000004}")
        };

        private const int _keySize = 64;
        private const int _blocSize = 64;

        private static byte[] _getIV()
        {
            // Eight seeds produce an 8-byte hash, exactly one DES key or IV length.
            var intArray = new int[8];
            var byteGUID = new byte[8];
            Array.Copy(randomData[0].ToByteArray(), byteGUID, 8);
            for (byte i = 0; i < byteGUID.Length; i++)
                intArray[i] = Convert.ToInt32(byteGUID[i]);

            return new PearsonHash().ComputeHash(randomData[1].ToByteArray(), intArray);
        }

        private static byte[] _getKey()
        {
            var intArray = new int[8];
            var byteGUID = new byte[8];
            Array.Copy(randomData[2].ToByteArray(), byteGUID, 8);
            for (byte i = 0; i < byteGUID.Length; i++)
                intArray[i] = Convert.ToInt32(byteGUID[i]);

            return new PearsonHash().ComputeHash(randomData[3].ToByteArray(), intArray);
        }

        /// <summary>
        /// Static initialisers run in textual order, so these must stay below randomData or they
        /// would read a null array.
        /// </summary>
        private static readonly byte[] _IV = _getIV();
        private static readonly byte[] _key = _getKey();

        private static DESCryptoServiceProvider _getDesProvider()
        {
            var DES = new DESCryptoServiceProvider();
            DES.Mode = CipherMode.CBC;
            // Without padding, the input must be an exact multiple of 8 bytes. The 8-byte slice
            // taken by the public methods always meets this.
            DES.Padding = PaddingMode.None;
            DES.BlockSize = _blocSize;
            DES.KeySize = _keySize;
            return DES;
        }

        private static byte[] UnCrypt(byte[] data, byte[] key, byte[] IV)
        {
            var DES = _getDesProvider();
            DES.Key = key;
            DES.IV = IV;

            using (var transform = DES.CreateDecryptor(key, IV))
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        internal static byte[] UnCrypt(byte[] data)
        {
            var valBlocat = new byte[8];
            // Callers must pass at least 8 bytes, or this copy throws.
            Array.Copy(data, valBlocat, 8);
            var valCryptee = UnCrypt(valBlocat, _key, _IV);
            // Not a copy: the caller's array is modified in place. For example, with a 10-byte
            // install key, bytes 0 to 7 are replaced and bytes 8 and 9 stay as given.
            var resultat = data;
            Array.Copy(valCryptee, 0, resultat, 0, 8);
            return resultat;
        }

        private static byte[] Crypt(byte[] data, byte[] key, byte[] IV)
        {
            var DES = _getDesProvider();
            DES.Key = key;

            using (var transform = DES.CreateEncryptor(key, IV))
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        internal static byte[] Crypt(byte[] data)
        {
            var valBlocat = new byte[8];
            Array.Copy(data, valBlocat, 8);
            var valCryptee = Crypt(valBlocat, _key, _IV);
            var resultat = data;
            Array.Copy(valCryptee, 0, resultat, 0, 8);
            return resultat;
        }
    }
}
