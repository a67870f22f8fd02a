using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Internal
{
	/// <summary>
	/// Type d'affichage des erreurs.
	/// </summary>
	/// <remarks>Valeur pour être utilisé via WCF impérativement.</remarks>
	[DataContractAttribute]
	public enum ShowTypes
	{
		/// <summary>
		/// Affichage standard sous forme de message standard, le temps de vie de l'erreur est déterminé par celui du composant de la validation.
		/// </summary>
		[EnumMemberAttribute]
		Standard,
		/// <summary>
		/// Affichage ou non du message dans un pop-up.
		/// </summary>
		[EnumMemberAttribute]
		DialogBox
	}
}
