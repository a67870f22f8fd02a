/*
 * Holds a detached PKCS #7 signature, and GetSignedCmsFor pairs this part's Data with the signed
 * bytes supplied separately.
 */
using System;
using System.Security.Cryptography.Pkcs;
using Limilabs.Mail.Headers;

namespace Limilabs.Mail.MIME
{
    /// <summary>
    /// Represents signature.
    /// </summary>
    [Serializable]
    public class MimePkcs7Signature : MimeData
    {
        #region Constructors (1) 

        internal MimePkcs7Signature(HeaderCollection headers)
            :
            base(headers)
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        internal SignedCms GetSignedCmsFor(byte[] signedData)
        {
            byte[] signature = Data;

            // Detached mode keeps signedData as the content, because the signature bytes decoded
            // next carry none.
            var cms = new SignedCms(new ContentInfo(signedData), true);
            cms.Decode(signature);
            return cms;
        }

        #endregion Methods 
    }
}
