namespace Lanlavik.Data
{
	/// <summary>
	/// Status de validité d'un enregistrement
	/// </summary>
	// PAS D'EnumValueDescriptionAttribute : constante interne.
	public enum ValidationStatus
	{
		/// <summary>
		/// Ok
		/// </summary>
		Ok = 0,
		/// <summary>
		/// Erreur
		/// </summary>
		Error = 1,
	};
}
