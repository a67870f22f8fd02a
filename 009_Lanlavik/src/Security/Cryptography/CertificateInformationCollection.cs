/*
 * A serializable list of CertificateInformation entries that can be filled in bulk and turned into
 * an X509Certificate2Collection of the loaded certificates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>Liste d'informations de certificats.</summary>
    [CollectionDataContract]
    [KnownType(typeof(CertificateInformation))]
    public class CertificateInformationCollection : Collection<CertificateInformation>
    {
        public void AddRange(IEnumerable<CertificateInformation> items)
        {
            // Items go through Add in the given order; a null sequence throws when enumerated.
            foreach (CertificateInformation item in items)
            {
                Add(item);
            }
        }

        /// <summary>Les certificats chargés de la liste (ceux qui n'en ont pas sont sautés).</summary>
        public X509Certificate2Collection ToCertificates()
        {
            var certificates = new X509Certificate2Collection();
            foreach (CertificateInformation item in this)
            {
                // Null entries and entries with no loaded instance are skipped, so three entries
                // with one unloaded give two certificates.
                if (item != null && item.CertificateInstance != null)
                {
                    certificates.Add(item.CertificateInstance);
                }
            }
            return certificates;
        }
    }
}
