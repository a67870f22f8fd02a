using System.ServiceModel;
using Lanlavik.Data.Deployment;
using Lanlavik.ServiceModel.Streaming;

namespace Lanlavik.Deployment
{
	/// <summary>
	/// Paramètres de demande de récupération du fichier d'installation 
	/// </summary>
	public class GetSetupParameters : ParametersBase
	{
		#region Properties
		/// <summary>
		/// Informations complètes du fichier à analyser
		/// </summary>
		[MessageHeader]
		public SetupDescription Infos { get; set; }
		#endregion
	}
}
