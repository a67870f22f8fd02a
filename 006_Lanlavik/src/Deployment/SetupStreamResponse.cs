using System.ServiceModel;
using System.Xml.Serialization;
using Lanlavik.ServiceModel.Streaming;

namespace Lanlavik.Deployment
{
	/// <summary>
	/// Paramètres de réponse du flux d'un setup
	/// </summary>
	public class SetupStreamResponse : StreamResponse
	{
		#region Properties
		/// <summary>
		/// Indicateur de validation du fichier setup
		/// </summary>
		[MessageHeader]
		public string Checksum { get; set; }

		/// <summary>
		/// Taille du fichier setup 
		/// </summary>
		[MessageHeader]
		public long Size { get; set; }
		#endregion
	}
}
