using System;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Behaviors of the Command
	/// </summary>
	[Flags]
	public enum DataAccessCommandBehaviors
	{
		/// <summary>
		/// Normal Behavior
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Comportement par défaut (même valeur que <see cref="None"/>).
		/// </summary>
		Default = None,
		/// <summary>
		/// Single Result
		/// NOT FOR MD5GENERATION
		/// </summary>
		SingleResult = 0x01,
		/// <summary>
		/// Returns info about columns and their key informations
		/// NOT FOR MD5GENERATION
		/// </summary>
		SchemaOnly =0x02,		
		/// <summary>
		/// Returns info about columns and their key informations
		/// NOT FOR MD5GENERATION
		/// </summary>
		KeyInfo = 0x04,
		/// <summary>
		/// Single Row
		/// NOT FOR MD5GENERATION
		/// </summary>
		SingleRow= 0x08,

		/// <summary>
		/// Sequential Accesss
		/// NOT FOR MD5GENERATION
		/// </summary>
		SequentialAccess=0x10,
		/// <summary>
		/// Ferme la connection
		/// NOT FOR MD5GENERATION
		/// </summary>
		CloseConnection = 0x20
	}
}
