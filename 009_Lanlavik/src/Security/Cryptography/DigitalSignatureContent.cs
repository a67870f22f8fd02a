using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Security;


using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Lanlavik.Security.Cryptography
{
	/// <summary>
	/// Content of a digital signature
	/// </summary>
	[DataContract]
	[KnownType(typeof(RenderSignature))]
	[KnownType(typeof(AlgorithmId))]
	public class DigitalSignatureContent
	{
		#region Propriétés

		/// <summary>
		/// Gets or sets the reason to sign a file.
		/// </summary>
		[DataMember(Name = "Reason")]
		public string Reason { get; set; }

		/// <summary>
		/// Gets or sets the applicant.
		/// </summary>
		[DataMember(Name = "Applicant")]
		public string Applicant { get; set; }

		/// <summary>
		/// Gets or sets the email address of the applicant.
		/// </summary>
		[DataMember(Name = "Email")]
		public string EmailAddress { get; set; }

		/// <summary>
		/// Gets or sets the asymmetric algorihm id to use.
		/// </summary>
		[DataMember(Name = "AlgorithmId")]
		public AlgorithmId? AlgorithmId { get; set; }

		/// <summary>
		/// Gets or sets the image stream.
		/// </summary>
		public Stream ImageStream { get; set; }

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <example>indicate null for x and take the center of page for the wigth</example>
		/// <example>indicate a value for x and take the center of page for the wigth if x less than 0 (0, value for y)</example>
		[DataMember(Name = "Position")]
		public Point? Position { get; set; }

		/// <summary>
		/// Gets or sets the Rectangle used define the image's sizes (use it for autosize).
		/// </summary>
		[DataMember(Name = "Sizes")]
		public Rect? Sizes { get; set; }

		/// <summary>
		/// Gets or sets the render signature (static or parametric object).
		/// </summary>
		[DataMember(Name = "Render")]
		public RenderSignature Render { get; set; }

		/// <summary>
		/// Gets or sets the page number.
		/// </summary>
		[DataMember(Name = "PageNumber")]
		public int PageNumber { get; set; }

		#endregion
	}
}
