namespace Lanlavik.Progiciel.Security
{
    /// <summary>
    /// Symmetric byte scrambling used by the licence id: the same call encodes and decodes.
    /// </summary>
    internal static class DataSecure
    {
        /// <summary>
        /// Returns a copy of data with each byte combined with the key, repeated over the data.
        /// Applying it twice with the same key gives the data back.
        /// </summary>
        internal static byte[] CryptDecrypt(byte[] data, byte[] key)
        {
            byte[] result = (byte[])data.Clone();
            if (key == null || key.Length == 0)
                return result;
            for (int i = 0; i < result.Length; i++)
                result[i] ^= key[i % key.Length];
            return result;
        }
    }
}
