/*
 * Wraps a certificate's issuer name and serial number, as encoded by IssuerAndSerialNumber, in a
 * PKCS #9 attribute tagged with the MSOEEncryptionCertificate OID.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Cryptography.Asn1;

namespace Limilabs.Cryptography
{
    class MSOEEncryptionKeyPreference : Pkcs9AttributeObject
    {
        public MSOEEncryptionKeyPreference(byte[] encodedData)
            : base(new System.Security.Cryptography.Oid(Oid.MSOEEncryptionCertificate.OidString), encodedData)
        { }

        /// <summary>
        /// Builds the issuer-and-serial structure from the certificate and passes its RawData bytes
        /// to the constructor as the attribute value.
        /// </summary>
        public static MSOEEncryptionKeyPreference From(X509Certificate2 certificate)
        {
            var issuerAndSerial = new IssuerAndSerialNumber(certificate);

            byte[] rawData = issuerAndSerial.RawData();

            return new MSOEEncryptionKeyPreference(rawData);
        }

    }
}
