using System.Runtime.Serialization;

namespace Lanlavik.Data.Internal
{
	/// <summary>
	/// Enumération des ressources : Attention l'ordre des enums est important, il implique le fait que les ressources spécifique applicatives doivent prendre le pas sur les ressources integrées du framework.
	/// </summary>
	/// <remarks>Les serveurs sont construit pour transmettre leurs ressources, attention la consommation de la bande passante dépend &lt;bien evidemment&gt; du nombre de messages en erreurs que va lever le serveur.</remarks>
	[DataContractAttribute]
	public enum ResourceTypes
	{
		/// <summary>
		/// Resources d'une application ZALNETRO.
		/// </summary>
		[EnumMemberAttribute]
		Application,
		/// <summary>
		/// Resources du framework ZALNETRO : elles ne sont utilisées que reference pour forger les messages d'applications (ex : "(from ComponentName) {0} cannot be empty."). Cette source ne doit pas être envoyée au client.
		/// </summary>
		[EnumMemberAttribute]
		Framework,
		// Catégories de ressources d'applications : elles sont lues comme Application.
		[EnumMemberAttribute]
		MessageCode,
		[EnumMemberAttribute]
		Messages,
		[EnumMemberAttribute]
		Constant,
		[EnumMemberAttribute]
		Error,
		[EnumMemberAttribute]
		Data,
		[EnumMemberAttribute]
		Other,
		[EnumMemberAttribute]
		Domain,
		/// <summary>
		/// Même valeur que <see cref="Application"/>.
		/// </summary>
		ApplicationResources = Application,
		// Noms donnés aux ressources du framework (identifiants "Errors.*") : lues comme Framework.
		UserError = Framework,
		ServerMessage = Framework,
		Function = Framework,
		errors = Framework,
	}
}
