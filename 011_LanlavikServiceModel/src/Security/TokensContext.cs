using System.Collections.Concurrent;

namespace Lanlavik.ServiceModel.Security
{
	/// <summary>
	/// Classe d’accès par Tenant aux Tokens en mémoire, accès en lecture (seule) et écriture.
	/// </summary>
	public class TokensContext
	{
		readonly ConcurrentDictionary<TenantScheme, Tokens> tokenRepository = new ConcurrentDictionary<TenantScheme, Tokens>();
		readonly ConcurrentDictionary<TenantScheme, TenantScheme> associatedTokensRepository = new ConcurrentDictionary<TenantScheme, TenantScheme>();

		/// <summary>
		/// Méthode pour récupérer le token d'accès associé au tenant.
		/// Une chaîne vide est retournée si le Token est introuvable pour le tenant.
		/// </summary>
		public string ReadAccessToken(TenantScheme tenant = default)
		{
			// Lookup order is the tenant's own tokens first, then those of the main tenant set by
			// DeclareCorrelation. Only one hop is followed.
			if (!tokenRepository.TryGetValue(tenant, out Tokens tokens))
			{
				// With no declared correlation, GetCorrelatedTenant returns default(TenantScheme),
				// so the second lookup reads whatever is stored under the default tenant.
				TenantScheme correlatedTenant = GetCorrelatedTenant(tenant);
				if (!tokenRepository.TryGetValue(correlatedTenant, out tokens))
				{
					// Pas d’ Token associé ni au tenant directement ce jour, ni au tenant associé d'un Tenant
					//
					return string.Empty;
				}
			}
			return tokens.AccessToken;
		}

		internal Tokens ReadTokens(TenantScheme tenant = default)
		{
			if (!tokenRepository.TryGetValue(tenant, out Tokens tokens))
			{
				TenantScheme correlatedTenant = GetCorrelatedTenant(tenant);
				if (!tokenRepository.TryGetValue(correlatedTenant, out tokens))
				{
					// Pas d’ Token associé ni au tenant directement ce jour, ni au tenant associé d'un Tenant
					//
					return null;
				}
			}
			return tokens;
		}
		/// <summary>
		/// Permet de supprimer les tokens d'un tenant.
		/// </summary>
		public void ClearTokens(TenantScheme tenant = default)
		{
			// If the tenant has no own entry, the main tenant's entry is removed instead. That
			// clears tokens for every tenant correlated to it, while the correlations themselves
			// stay.
			if (!tokenRepository.TryRemove(tenant, out Tokens tokens))
			{
				TenantScheme correlatedTenant = GetCorrelatedTenant(tenant);
				if (!tokenRepository.TryRemove(correlatedTenant, out tokens))
				{
					Diagnostics.Trace.WriteLine($"Tentative de suppression d'un token inexistant dans les listes pour le tenant {tenant}", Diagnostics.TraceLevel.Info);
				}
			}
		}
		internal void ClearAll()
		{
			//Des Tokens trouvés pour les associations ne sont pas indispensables à la relance du Service
			// Ils pourront de nouveau être associés lors du Login de l’utilisateur
			//
			tokenRepository.Clear();
			associatedTokensRepository.Clear();
		}

		/// <summary>
		/// Ajoute les tokens de connexion dans le dictionnaire des Tokens de cette instances, où les met à jour si un token existe déjà.
		/// </summary>
		/// <param name="tenant">Tenant pour lequel on veut ajouter/modifier le token.</param>
		public void SaveTokens(string accessToken, string refreshToken = "", TenantScheme tenant = default)
		{
			// The access token must be non-empty; the refresh token may be empty.
			Requires.NotNullOrEmpty(accessToken, nameof(accessToken));

			Tokens newTokens = new Tokens(accessToken, refreshToken);
			// The whole pair is replaced, so omitting refreshToken overwrites a previously saved
			// refresh token with an empty string.
			tokenRepository.AddOrUpdate(tenant, newTokens, (key, oldTokens) => newTokens);
		}

		/// <summary>
		/// Permet de savoir s'il existe directement des tokens pour un tenant donné.
		/// <br/>Sans pré-déclaration d’association avec <see cref="DeclareCorrelation(TenantScheme, TenantScheme)"/>, il n'est pas possible de savoir si des tokens pour un tenant associé existent via un autre tenant. 
		/// </summary>
		/// <returns>Vrai si des tokens pour le tenant sont enregistrés, sinon Faux</returns>
		public bool HasToken(TenantScheme tenant = default)
		{
			// Only the direct key is checked, so this can return false while ReadAccessToken still
			// finds a token through a correlation.
			return tokenRepository.ContainsKey(tenant);
		}

		private TenantScheme GetCorrelatedTenant(TenantScheme tenant)
		{
			// On a miss a warning is traced and mainTenant stays default(TenantScheme).
			if (!associatedTokensRepository.TryGetValue(tenant, out TenantScheme mainTenant))
			{
				Diagnostics.Trace.WriteLine($"Tentative de demande de corrélation d’un Tenant {tenant} sans lien d’association préalable.", Diagnostics.TraceLevel.Warning);
			}
			return mainTenant;
		}
		/// <summary>
		/// Permet de déclarer la corrélation entre un tenant associé pour l’accès aux tokens et un tenant « parent »
		/// </summary>
		public void DeclareCorrelation(TenantScheme associatedTenant, TenantScheme mainTenant)
		{
			// An associated tenant maps to one main tenant; declaring it again replaces the
			// earlier mapping.
			associatedTokensRepository.AddOrUpdate(associatedTenant, mainTenant, (key, oldMain) => mainTenant);
		}
	}
}
