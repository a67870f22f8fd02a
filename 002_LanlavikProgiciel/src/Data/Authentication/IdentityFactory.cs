using System;

namespace Lanlavik.Progiciel.Data.Authentication
{
	/// <summary>
	/// Cette factory permet de retourner n'importe quel type d'identité.
	/// </summary>
	public class IdentityFactory
	{
		/// <summary>
		/// Cette instance est unique.
		/// </summary>
		private static IdentityFactory _instance;
		
		/// <summary>
		/// Représente le type de l'identité.
		/// </summary>
		private Type _type;
		
		/// <summary>
		/// Constructeur privé.
		/// </summary>
		private IdentityFactory()
		{
		}

		/// <summary>
		/// Cette méthode va créer une instance d'une identité si l'instance n'a pas été créer.
		/// </summary>
		public static IdentityFactory Instance
		{
			get
			{
				// This lazy creation has no lock, so concurrent first calls can each create an
				// instance.
				if (_instance == null)
				{
					_instance = new IdentityFactory();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Cette méthode va créer une instance du type identité.
		/// </summary>
		/// <returns>Retourne une instance représentant une identité.</returns>
		internal IIdentity CreateInstance()
		{
			// Register must be called before this; otherwise _type is null and Activator throws. T
			// needs a public parameterless constructor.
			return (IIdentity)Activator.CreateInstance(_type);
		}

		/// <summary>
		/// Cette méthode va stocker le type de l'identité.
		/// </summary>
		/// <typeparam name="T">Une identité.</typeparam>
		internal void Register<T>() where T : IIdentity
		{
			// Each call replaces the previously registered type, so only the last one is created.
			this._type = typeof(T);
		}
	}
}
