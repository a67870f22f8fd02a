using System;

namespace Lanlavik.Data
{
	/// <summary>
	/// Valeur constante : mode de mise en charge de l'application.
	/// </summary>
	// ---------------------------------
	// ! ATTENTION ! Pas d'EnumValueDescriptionAttribute : constante interne.
	// ---------------------------------
	public enum WorkLoadMode
	{
		/// <summary>
		/// Mode normal.
		/// </summary>
		Single = 0,
		/// <summary>
		/// Mode mise en charge : accepte les connexions en lecture seule uniquement.
		/// </summary>
		MasterAndMultiReadOnlySlave = 1,
	}
}
