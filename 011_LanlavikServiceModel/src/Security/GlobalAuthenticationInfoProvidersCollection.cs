using System.Collections.ObjectModel;
using System.Linq;

namespace Lanlavik.ServiceModel.Security
{
	/// <summary>
	/// Permet de collecter tous les providers pour la gestion de l'authentification.
	/// </summary>
	internal class GlobalAuthenticationInfoProvidersCollection
	{
		#region Singleton

		private static GlobalAuthenticationInfoProvidersCollection _instance = null;

		/// <summary>
		/// Obtient l'instance de la classe GlobalAuthenticationInfoProvidersCollection.
		/// </summary>
		public static GlobalAuthenticationInfoProvidersCollection Instance
		{
			get
			{
				// Created on first access. The constructor is private, so this property is the
				// only way to get an instance.
				if (_instance == null)
				{
					_instance = new GlobalAuthenticationInfoProvidersCollection();
				}

				return _instance;
			}
		}

		#endregion

		#region Champs privés

		private readonly Collection<IAuthenticationInfoProvider> _infoProviders = new Collection<IAuthenticationInfoProvider>();

		#endregion

		#region Constructeurs / Destructeurs associés

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="GlobalAuthenticationInfoProvidersCollection"/> 
		/// </summary>
		private GlobalAuthenticationInfoProvidersCollection()
		{
		}

		#endregion

		#region Propriétés publiques

		/// <summary>
		/// Obtient la collection des toutes les providers en lecture seule.
		/// </summary>
		public ReadOnlyCollection<IAuthenticationInfoProvider> InfoProviders
		{
			// Each read copies the list, so callers get a snapshot. Providers registered later do
			// not appear in a collection already returned.
			get { return _infoProviders.ToList().AsReadOnly(); }
		}

		#endregion

		#region Méthodes publique

		/// <summary>
		/// Ajoute le provider d'authentification à la collection.
		/// </summary>
		public void RegisterAuthenticationInfoProvider(IAuthenticationInfoProvider authenticationInfoProvider)
		{
			// Null is rejected, so enumerating InfoProviders never yields null. Duplicates are not
			// checked, so the same provider can be added twice.
			Requires.NotNull(authenticationInfoProvider, nameof(authenticationInfoProvider));

			_infoProviders.Add(authenticationInfoProvider);
		}

		#endregion
	}
}
