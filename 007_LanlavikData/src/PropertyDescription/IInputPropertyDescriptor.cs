using System;

namespace Lanlavik.Data.PropertyDescription
{
	/// <summary>
	/// Contrat permettant de décrire le typage dynamique d'une propriété.
	/// </summary>
	public interface IInputPropertyDescriptor
	{
		/// <summary>
		/// Type d'une propriété
		/// </summary>
		Type PropertyType { get; }
		/// <summary>
		/// Nom d'une propriété
		/// </summary>
		string Name { get; }
	}
}
