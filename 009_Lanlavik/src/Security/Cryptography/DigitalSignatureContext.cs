using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Security;


namespace Lanlavik.Security.Cryptography
{
	/// <summary>
	/// Context of digital signature for a document
	/// </summary>
	[DataContract]
	[KnownType(typeof(DigitalSignatureContent))]
	[KnownType(typeof(RenderSignature))]
	[KnownType(typeof(AlgorithmId))]
	[KnownType(typeof(CertificateInformation))]
	[KnownType(typeof(CertificateIdentity))]
	[KnownType(typeof(CertificateTypeStore))]
	[KnownType(typeof(CertificateStoreLocation))]
	public class DigitalSignatureContext
	{

		/// <summary>
		/// Gets or sets the certificate informations.
		/// </summary>
		[DataMember(Name = "CertInfo")]
		public CertificateInformation CertificateInformation
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the signature content.
		/// </summary>
		[DataMember(Name = "Content")]
		public DigitalSignatureContent DigitalSignatureContent
		{
			get;
			set;
		}

	}

}
