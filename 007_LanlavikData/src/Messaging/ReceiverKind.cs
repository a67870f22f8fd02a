namespace Lanlavik.Data.Messaging
{
	///<summary>
	///Indique le type de destinataire d'un mail.
	///</summary>
	// ---------------------------------
	// ! ATTENTION ! Pas d'EnumValueDescriptionAttribute : constante interne.
	// ---------------------------------
	public enum ReceiverKind
	{
		/// <summary>
		/// Destinataire standard.
		/// </summary>
		Default = 0x00,
		/// <summary>
		/// Destinataire pour copie.
		/// </summary>
		CarbonCopy = 0x01,
		/// <summary>
		/// Destinataire pour copie cachée.
		/// </summary>
		BlindCarbonCopy = 0x02
	}
}
