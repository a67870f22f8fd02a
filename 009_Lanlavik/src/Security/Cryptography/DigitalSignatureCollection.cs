using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Security.Cryptography
{
	/// <summary>
	/// Collection of digital signature
	/// </summary>
	[CollectionDataContractAttribute]
	   [KnownType(typeof(DigitalSignature))]
	[KnownType(typeof(CertificateInformation))]
	[KnownType(typeof(CertificateIdentity))]
	[KnownType(typeof(CertificateTypeStore))]
	[KnownType(typeof(CertificateStoreLocation))]
	[KnownType(typeof(DigitalSignatureContent))]
	[KnownType(typeof(RenderSignature))]
	[KnownType(typeof(AlgorithmId))]
	public class DigitalSignatureCollection : List<DigitalSignature>
	{
	}
}
