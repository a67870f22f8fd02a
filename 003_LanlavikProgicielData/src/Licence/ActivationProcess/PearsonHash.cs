using System;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// Proposes easy methods to compute specific hash code.
    /// </summary>
    public class PearsonHash
    {
        /// <summary>
        /// Built lazily per instance, so each new PearsonHash rebuilds the table on its first hash.
        /// </summary>
        private byte[] pearsonHashTable = null;

        private byte[] getPearsonHashTable()
        {
            if (pearsonHashTable == null)
            {
                #region R&D

                // Every step below fixes the table contents. Changing any constant or loop bound
                // changes every hash, including those in issued keys and control bytes.
                pearsonHashTable = new byte[256];

                for (byte i = 0; i < 255; i++)
                    pearsonHashTable[i] = i;

                var key = 0x7;
                for (var j = 0; j < 3; j++)
                    for (var i = 0; i < 255; i++)
                    {
                        var temp = pearsonHashTable[i];
                        key = (key + temp) % 256;
                        pearsonHashTable[i] = pearsonHashTable[key];
                        pearsonHashTable[key] = temp;
                    }

                pearsonHashTable[0xa1] = 255;

                #endregion

                return pearsonHashTable;
            }

            return pearsonHashTable;
        }

        private byte pearsonHash(byte[] data, int seed)
        {
            // The start value is seed plus length modulo 256. Example: seed 17 over 9 bytes starts
            // at 26. Seeds differing by 256 give the same hash.
            var pearsonHash = Convert.ToByte((seed + data.Length) % 256);

            for (var i = 0; i < data.Length; i++)
            {
                pearsonHash = Convert.ToByte((pearsonHash + data[i]) % 256);
                pearsonHash = getPearsonHashTable()[pearsonHash];
            }

            return pearsonHash;
        }

        /// <summary>
        /// Compute the Pearson hash code for passed data and for a passed seed.
        /// </summary>
        /// <param name="data">Data to hash</param>
        /// <param name="seed">Seed use in hash</param>
        public byte ComputeHash(byte[] data, int seed)
        {
            return pearsonHash(data, seed);
        }

        /// <summary>
        /// Compute the Pearson hash code for passed data and for each seeds of the passed collection.
        /// </summary>
        /// <param name="data">Data to hash</param>
        /// <param name="seeds">Collection of hash seeds</param>
        public byte[] ComputeHash(byte[] data, int[] seeds)
        {
            // One hash byte per seed, so the output length always equals the number of seeds.
            byte[] hashData =new byte[seeds.Length];
            for (int i = 0; i < seeds.Length; i++)
            {
                hashData[i] = pearsonHash(data, seeds[i]);
            }
            return hashData;
        }
    }
}
