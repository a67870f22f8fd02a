using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Infrastructure;
using Limilabs.Mail;
using Limilabs.Mail.MIME;
using Limilabs.Test.Cryptography;

namespace Limilabs.Cryptography {
    /// <summary>
    /// Helper class used to import public/private keys and certificates from PEM files. 
    /// </summary>
    public class PemReader {
        /// <summary>
        /// Placeholders are filled with the block type, such as "CERTIFICATE" or "RSA PRIVATE KEY",
        /// to build the exact armor lines.
        /// </summary>
        private const string _beginFormat = "-----BEGIN {0}-----";
        private const string _endFormat = "-----END {0}-----";

        /// <summary>
        /// Reads the begin end block as string.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        internal string ReadBeginEndBlockAsString(string pem, string type) {
            var begin = string.Format(_beginFormat, type);
            var end = string.Format(_endFormat, type);
            
            // Both markers are found with the first match, so only the first block of a given type
            // is read; a footer placed before its header gives a negative length and Substring
            // throws.
            var beginPos = pem.IndexOf(begin);
            var endPos = pem.IndexOf(end);

            if (beginPos == -1)
                ExceptionHelper.Throw("PEM data malformed. Header '{0}' was not found.", begin);

            if (endPos == -1)
                ExceptionHelper.Throw("PEM data malformed. Footer '{0}' was not found.", end);
            
            // Skip past the header so the extracted text begins at the body; Trim removes the line
            // breaks around it.
            beginPos += begin.Length;
            var extracted = pem.Substring(beginPos, endPos - beginPos);
            return extracted.Trim();
        }

        /// <summary>
        /// Reads the begin end block.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        internal byte[] ReadBeginEndBlock(string pem, string type) {
            // FromBase64String ignores whitespace, so line breaks inside the body do not need
            // removing first.
            var base64 = ReadBeginEndBlockAsString(pem, type);
            return System.Convert.FromBase64String(base64);
        }

        /// <summary>
        /// Determines whether PEM string contains correct type key.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <param name="type">The type.</param>
        /// <returns>
        /// 	<c>true</c> if [has base64 block] [the specified type]; otherwise, <c>false</c>.
        /// </returns>
        internal bool HasBeginEndBlock(string pem, string type) {
            var begin = string.Format(_beginFormat, type);
            var end = string.Format(_endFormat, type);
            // Only checks that both markers exist somewhere in the text, not their order or
            // pairing.
            return (pem.Contains(begin)) && (pem.Contains(end));
        }

        /// <summary>
        /// Reads the certificate from PEM file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public X509Certificate2 ReadCertificateFromFile(string filename) {
            var pem = System.IO.File.ReadAllText(filename);
            return ReadCertificate(pem);
        }

        /// <summary>
        /// Reads the certificate from PEM string.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <returns></returns>
        public X509Certificate2 ReadCertificate(string pem) {
            var bytes = ReadBeginEndBlock(pem, "CERTIFICATE");
            return new X509Certificate2(bytes);
        }

        /// <summary>
        /// Reads the public key from PEM file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public RSACryptoServiceProvider ReadPublicKeyFromFile(string filename) {
            var pem = System.IO.File.ReadAllText(filename);
            return ReadPublicKey(pem);
        }

        /// <summary>
        /// Reads the public key from PEM string.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <returns></returns>
        public RSACryptoServiceProvider ReadPublicKey(string pem) {
            var bytes = ReadBeginEndBlock(pem, "PUBLIC KEY");
            var rsaPublicKeyReader = new PublicKeyAns1Reader();
            return rsaPublicKeyReader.Read(new System.IO.MemoryStream(bytes));
        }


        /// <summary>
        /// Reads the RSA private key from PEM file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public RSACryptoServiceProvider ReadPrivateKeyFromFile(string filename) {
            var pem = System.IO.File.ReadAllText(filename);
            return ReadPrivateKey(pem);
        }

        /// <summary>
        /// Reads the private key from PEM string.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <returns></returns>
        public RSACryptoServiceProvider ReadPrivateKey(string pem) {
            byte[] bytes;
            // A "PRIVATE KEY" block is tried first; otherwise "RSA PRIVATE KEY" is required and
            // its absence throws as malformed.
            if (HasBeginEndBlock(pem, "PRIVATE KEY"))
                bytes = ReadBeginEndBlock(pem, "PRIVATE KEY");
            else
                bytes = ReadBeginEndBlock(pem, "RSA PRIVATE KEY");

            PrivateKeyAns1Reader rsaPrivateKeyReader = new PrivateKeyAns1Reader();
            return rsaPrivateKeyReader.Read(new System.IO.MemoryStream(bytes));
        }

        /// <summary>
        /// Reads the encrypted RSA private key from PEM file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public RSACryptoServiceProvider ReadEncryptedPrivateKeyFromFile(string filename, string password) {
            var pem = System.IO.File.ReadAllText(filename);
            return ReadEncryptedPrivateKey(pem, password);
        }

        /// <summary>
        /// Reads the encrypted private key from PEM string.
        /// </summary>
        /// <param name="pem">The PEM.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public RSACryptoServiceProvider ReadEncryptedPrivateKey(string pem, string password) {
            // A "RSA PRIVATE KEY" block here carries Proc-Type and DEK-Info headers inside the
            // armor; anything else must be an "ENCRYPTED PRIVATE KEY" block.
            if (HasBeginEndBlock(pem, "RSA PRIVATE KEY"))
                return ReadEncryptedRsaPrivateKey(pem, password);

            var bytes = ReadBeginEndBlock(pem, "ENCRYPTED PRIVATE KEY");
            var rsaPrivateKeyReader = new PrivateKeyAns1Reader();
            return rsaPrivateKeyReader.ReadEncrypted(new System.IO.MemoryStream(bytes), password);
        }

        private RSACryptoServiceProvider ReadEncryptedRsaPrivateKey(string pem, string password) {
            var decrypted = DecryptOpenSSLPrivateKey(pem, password);
            return new PrivateKeyAns1Reader().Read(new System.IO.MemoryStream(decrypted));
        }
        
        private static byte[] DecryptOpenSSLPrivateKey(string pem, string password) {
            //https://tools.ietf.org/html/rfc1421#section-4.6.1.1 
            //openssl.exe genrsa -des3 -passout "pass:pass" -out openssl.key 2048
            var content = new PemReader().ReadBeginEndBlockAsString(pem, "RSA PRIVATE KEY");

            // The armor body is parsed as a MIME document so the Proc-Type and DEK-Info lines
            // become headers and the base64 text becomes the root body.
            var document = new MimeDocumentFactory().CreateMimeDocument(content);

            var proc = document.Root.Headers["Proc-Type"];
            if(proc != "4,ENCRYPTED")
                ExceptionHelper.Throw("Not supported Proc-Type: '{0}'", proc);

            var dekInfo = document.Root.Headers["DEK-Info"];
            // DEK-Info has the form "algorithm,hex IV"; without a comma, indexing the second part
            // throws.
            var dekSplitted = dekInfo.Split(',');
            var algorithm = dekSplitted[0];
            var iv = Hex.From(dekSplitted[1]);

            // Only triple DES in CBC mode is accepted; any other algorithm is rejected before any
            // decryption is tried.
            if(algorithm != "DES-EDE3-CBC")
                throw new System.Exception("Not supported DEK-Info");

            // The cast assumes the parsed root is a single text part holding the base64 key.
            var paragraph = (MimeText)document.Root;
            var encryptedKey = System.Convert.FromBase64String(paragraph.Text);

            //derive key (3DES)
            var derivedKey = OpenSSLDeriveKeyMaterial.GetOpenSSL3deskey(iv, password, 1, 2);

            //decrypt                
            SymmetricAlgorithm tdes = TripleDES.Create();
            // The same IV is used both as the salt for deriving the key and as the CBC IV.
            tdes.Key = derivedKey;
            tdes.IV = iv;

            return PrivateKeyAns1Reader.Decrypt(encryptedKey, tdes);
        }
    }
}
