/*
 * Turns ASN.1-encoded private keys into RSACryptoServiceProvider instances. Read(Stream) accepts
 * either a bare RSA key sequence or one wrapped with an algorithm identifier, unwrapping the
 * latter and parsing its inner octet string again. ReadEncrypted derives a symmetric key from a
 * password with PBKDF2 over SHA-1, decrypts the embedded data with Triple DES, DES or RC2 as the
 * algorithm identifier dictates, and passes the plaintext back to Read(Stream). Read(Asn1Document)
 * does the final field extraction and wraps any failure in a "DER data malformed." exception.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Limilabs.Cryptography.Asn1;
using Limilabs.Test.Cryptography;

namespace Limilabs.Cryptography
{
    internal class PrivateKeyAns1Reader
    {
        public RSACryptoServiceProvider Read(Stream stream)
        {
            Asn1Document asn1 = new Asn1Document();
            asn1.Read(stream);

            // An object identifier at path "1/0" marks the wrapped layout; a bare key has none
            // there, so this returns null.
            Asn1ObjectIdentifier id = asn1.Get<Asn1ObjectIdentifier>("1/0");

            if (id == null) // unencrypted, standard format
                return Read(asn1);

            Oid oid = id.GetOid();
            if (oid != Oid.RsaEncryption)
                throw new NotSupportedException(string.Format("Not supported OID '{0}', expected '1.2.840.113549.1.1.1'", oid.OidString));

            Asn1OctetString data;
            try
            {
                data = asn1.GetRequired<Asn1OctetString>("2");
            }
            catch (Exception e)
            {
                throw new Exception("DER data malformed.", e);
            }

            // The octet string holds a complete DER-encoded key, so it is parsed from scratch
            // through the stream overload.
            return Read(new MemoryStream(data.RawData));
        }

        /// <summary>
        /// Expects nine integers in order: version, modulus, public exponent, private exponent, the
        /// two primes, the two CRT exponents and the CRT coefficient. A missing element or an
        /// import error surfaces as the same "DER data malformed." exception with the cause
        /// attached.
        /// </summary>
        RSACryptoServiceProvider Read(Asn1Document asn1)
        {
            try
            {
                // Element 0 must be present, but its value is not used.
                asn1.GetRequired<Asn1Integer>("0");
                byte[] modulus = asn1.GetRequired<Asn1Integer>("1").RawData;
                byte[] exponent = asn1.GetRequired<Asn1Integer>("2").RawData;
                byte[] d = asn1.GetRequired<Asn1Integer>("3").RawData;
                byte[] p = asn1.GetRequired<Asn1Integer>("4").RawData;
                byte[] q = asn1.GetRequired<Asn1Integer>("5").RawData;
                byte[] dp = asn1.GetRequired<Asn1Integer>("6").RawData;
                byte[] dq = asn1.GetRequired<Asn1Integer>("7").RawData;
                byte[] inverseQ = asn1.GetRequired<Asn1Integer>("8").RawData;

                // Every value except the exponent passes through RemoveFirstZeroFrom so the
                // big-endian bytes carry no sign padding.
                RSAParameters parameters = new RSAParameters
                                               {
                                                   Modulus = RemoveFirstZeroFrom(modulus),
                                                   Exponent = exponent,
                                                   D = RemoveFirstZeroFrom(d),
                                                   P = RemoveFirstZeroFrom(p),
                                                   Q = RemoveFirstZeroFrom(q),
                                                   DP = RemoveFirstZeroFrom(dp),
                                                   DQ = RemoveFirstZeroFrom(dq),
                                                   InverseQ = RemoveFirstZeroFrom(inverseQ)
                                               };

                return CreateRSA(parameters);
            }
            catch (Exception e)
            {
                throw new Exception("DER data malformed.", e);
            }
        }

        /// <summary>
        /// DER integers gain a leading 0x00 when their top bit is set, to stay positive; this
        /// strips exactly one such byte. For example {0x00, 0xC3, 0x1F} becomes {0xC3, 0x1F}, while
        /// {0x01, 0x00} is returned unchanged. An empty array makes the index throw, which the
        /// caller reports as malformed data.
        /// </summary>
        static byte[] RemoveFirstZeroFrom(byte[] modulus)
        {
            if(modulus[0] == 0)
            {
                byte[] tmp = new byte[modulus.Length-1];
                Array.Copy(modulus, 1, tmp, 0, modulus.Length-1);
                modulus = tmp;
            }
            return modulus;
        }

        static RSACryptoServiceProvider CreateRSA(RSAParameters parameters)
        {
            var tempRSA = new RSACryptoServiceProvider();
            tempRSA.ImportParameters(parameters);
            return tempRSA;
        }

        /// <summary>
        /// Expects the salt and iteration count under "0/1/0/1", the cipher identifier at "0/1/1/0"
        /// and the encrypted key bytes at "1".
        /// </summary>
        public RSACryptoServiceProvider ReadEncrypted(Stream stream, string password)
        {
            Asn1Document asn1 = new Asn1Document();
            asn1.Read(stream);

            byte[] salt = asn1.GetRequired<Asn1OctetString>("0/1/0/1/0").RawData;
            int iterationCount = asn1.GetRequired<Asn1Integer>("0/1/0/1/1").Int16();

            Oid oid = asn1.GetRequired<Asn1ObjectIdentifier>("0/1/1/0").GetOid();

            SymmetricAlgorithm secretEncryptor;
            byte[] iv;
            int keySize;

            if (oid == Oid.DesEde3Cbc)
            {
                // 192 bits is 24 bytes, the Triple DES key length.
                keySize = 192/8;
                iv = asn1.GetRequired<Asn1OctetString>("0/1/1/1").RawData;
                secretEncryptor = TripleDES.Create();
            }
            else if (oid == Oid.DesCbc)
            {
                secretEncryptor = DES.Create();
                keySize = 8;
                iv = asn1.GetRequired<Asn1OctetString>("0/1/1/1").RawData;
            }
            else if (oid == Oid.Rc2Cbc)
            {
                secretEncryptor = RC2.Create();
                // RC2 keeps its IV one level deeper than the DES variants, and its key size is
                // read from the document instead of being fixed.
                iv = asn1.GetRequired<Asn1OctetString>("0/1/1/1/1").RawData;
                keySize = (int)asn1.GetRequired<Asn1Integer>("0/1/0/1/2").Int8();
            }
            else
                throw new NotSupportedException(string.Format("Not supported encryption algorithm: '{0}'", oid.OidString));

            byte[] secretKey = PBKDF2_SHA1.GetBytes(password, salt, iterationCount, keySize);
            
            secretEncryptor.Key = secretKey;
            secretEncryptor.IV = iv;

            byte[] encryptedData = asn1.GetRequired<Asn1OctetString>("1").RawData;
            byte[] decryptedData = Decrypt(encryptedData, secretEncryptor);
            // The decrypted bytes go through the stream overload, so they may be a bare key or an
            // identifier-wrapped one.
            return Read(new MemoryStream(decryptedData));
        }

        /// <summary>
        /// Runs the bytes through a decrypting CryptoStream into memory. The inner using block must
        /// end before ToArray, because disposing the CryptoStream writes the final block and strips
        /// padding; reading earlier would lose the tail. ToArray still works after that dispose has
        /// closed the memory stream.
        /// </summary>
        internal static byte[] Decrypt(byte[] encrypted, SymmetricAlgorithm algorithm)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(stream, algorithm.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(encrypted, 0, encrypted.Length);
                }
                return stream.ToArray();
            }
        }
    }
}
