/*
 * Small byte-array helpers for comparison, concatenation and bytewise XOR.
 */
using System;

namespace Limilabs.Infrastructure
{
    class ArrayUtils
    {
        public static bool AreEqual(byte[] left, byte[] right)
        {
            // Reference equality first covers two nulls and the same instance in one check.
            if(left == right) {// handles both null
                return true;
            }
            if(left == null || right == null) {
                return false;
            }
            if(left.Length != right.Length) {
                return false;
            }
            for(int i = 0; i < left.Length; i++) {
                if(left[i] != right[i]) {
                    return false;
                }
            }
            return true;
        }

        internal static byte[] Concat(byte[] array1, byte[] array2)
        {
            byte[] result = new byte[array1.Length + array2.Length];
            Array.Copy(array1, 0, result, 0, array1.Length);
            Array.Copy(array2, 0, result, array1.Length, array2.Length);
            return result;
        }

        /// <summary>
        /// The result is as long as arg1, so arg2 must be at least that long; extra bytes in arg2
        /// are ignored. Example: {0x0F, 0xF0} with {0xFF, 0xFF} gives {0xF0, 0x0F}.
        /// </summary>
        internal static byte[] XOR(byte[] arg1, byte[] arg2)
        {
            var c = new byte[arg1.Length];
            for (int i = 0; i < c.Length; i++)
                c[i] = (byte)(arg1[i] ^ arg2[i]);
            return c;
        }
    }
}
