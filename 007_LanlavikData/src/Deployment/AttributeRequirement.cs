namespace Lanlavik.Data.Deployment
{
	/// <summary>
	/// Sens du décodage d'un objet de description par l'API Inflat
	/// </summary>
	public enum AttributeRequirement
	{
		/// <summary>
		/// Utilisé en génération pour indiquer que l'attribut doit être présent dans l'objet généré (visible dans les fichiers XML), même s'il a une valeur à null ou empty string.
		/// </summary>
		ValueRequired,
		/// <summary>
		/// Utilisé en parsing pour indiquer que la valeur vide de l'attribut est acceptée, mais pas absente.
		/// </summary>
		ValueCanBeEmpty,
		/// <summary>
		/// L'attribut est obligatoire, avec une valeur (même valeur que <see cref="ValueRequired"/>).
		/// </summary>
		Mandatory = ValueRequired,
		/// <summary>
		/// Utilisé en parsing pour indiquer que l'absence de cet attribut est acceptée.
		/// </summary>
		AttributeCanBeIgnored,
	}
}
