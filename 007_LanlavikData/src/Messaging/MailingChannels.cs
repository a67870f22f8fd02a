using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Messaging
{
	/// <summary>
	/// Canaux de communication des messages à envoyer.
	/// </summary>
	// ---------------------------------
	// ! ATTENTION ! Pas d'EnumValueDescriptionAttribute : constante interne.
	// ---------------------------------
    [Flags]
	public enum MailingChannels
	{
		/// <summary>
		/// Aucun canal.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Info à envoyer par mail séparées par des ; si le setting est true
		/// </summary>
		Email = 0x01,
		/// <summary>
		/// Info à envoyer par SMS dans le clais où mise à jour choisie, séparées par des ;
		/// </summary>
		Sms = 0x02
	}
}
