using System.Runtime.Serialization;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;

using System.Collections.ObjectModel;

namespace Lanlavik.Security.Cryptography
{
	/// <summary>
	/// A digital signature
	/// </summary>
	[DataContract]
	[KnownType(typeof(CertificateInformation))]
	[KnownType(typeof(CertificateIdentity))]
	[KnownType(typeof(CertificateTypeStore))]
	[KnownType(typeof(CertificateStoreLocation))]
	[KnownType(typeof(DigitalSignatureContent))]
	[KnownType(typeof(RenderSignature))]
	[KnownType(typeof(AlgorithmId))]
	public class DigitalSignature
	{

		/// <summary>
		/// Gets or sets the certificate informations.
		/// </summary>
		[DataMember(Name = "CertInfos")]
		public CertificateInformation CertificateInformation
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the signature content.
		/// </summary>
		[DataMember(Name = "DSContent")]
		public DigitalSignatureContent DigitalSignatureContent
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the bytes for signing.
		/// </summary>
		[DataMember(Name = "SigningValue")]
		internal byte[] _signingValue = null;

		/// <summary>
		/// Gets the signing value.
		/// </summary>
		public Collection<Byte> SigningValue
		{
			get
			{
				// Wraps the stored array on every call; with no value set the collection is empty.
				return new Collection<Byte>(this._signingValue ?? new Byte[0]);
			}
		}

		/// <summary>
		/// Gets or sets the signing name.
		/// </summary>
		[DataMember(Name = "SigningName")]
		public string SigningName
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the signing date.
		/// </summary>
		[DataMember(Name = "SigningDate")]
		public DateTime SigningDateTime
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether [signing is valid].
		/// </summary>
		[DataMember(Name = "SigningIsValid")]
		public bool SigningIsValid
		{
			get;
			internal set;
		}

	}

}
