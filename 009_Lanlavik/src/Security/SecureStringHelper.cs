/*
 * Moves text into and out of SecureString. The conversion to SecureString seals the result as
 * read-only, and the conversion back zeroes the unmanaged copy it reads through; null passes
 * through either way unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Lanlavik.Security
{
    public static class SecureStringHelper
    {
        /// <summary>
        /// A read-only secure string of the text; null for null.
        /// </summary>
        public static SecureString ConvertToSecureString(string value)
        {
            if (value == null)
            {
                return null;
            }

            var secure = new SecureString();
            foreach (char character in value)
            {
                secure.AppendChar(character);
            }

            // Once read-only, any later AppendChar or similar change throws.
            secure.MakeReadOnly();
            return secure;
        }

        public static string ConvertToString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            // The secure content is decrypted into unmanaged memory that must be zeroed and freed
            // by hand.
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // Runs even when PtrToStringUni throws, so the unmanaged copy is wiped in every
                // case.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
