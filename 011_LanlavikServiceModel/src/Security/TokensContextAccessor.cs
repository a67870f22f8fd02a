using System.Threading;

using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Security
{
	/// <summary>
	/// Accès au contexte de Tokens, selon le côté Client ou Serveur.
	/// </summary>
	public class TokensContextAccessor : ITokensContextAccessor
	{
		private static TokensContextAccessor _tokenRepositoryAccessor;
		/// <summary>
		/// Obtient l'instance unique <see cref="TokensContextAccessor.Instance"/> de la classe <see cref="TokensContextAccessor"/>.
		/// </summary>
		public static TokensContextAccessor Instance
		{
			get
			{
				if (_tokenRepositoryAccessor == null)
				{
					_tokenRepositoryAccessor = new TokensContextAccessor();
				}
				return _tokenRepositoryAccessor;
			}
		}

		/// <summary>
		/// Gestion d'un repository de token propre à chaque context async
		/// </summary>
		private static readonly AsyncLocal<TokenRepositoryHolder> _serverTokenRepositoryCurrent = new AsyncLocal<TokenRepositoryHolder>();

		/// <summary>
		/// Gestion d'un seul repository de token pour la gestion du token coté client
		/// </summary>
		private static readonly TokenRepositoryHolder _clientTokenRepositoryCurrent = new TokenRepositoryHolder();

		/// <summary>
		/// Classe encapslant un repository de token
		/// </summary>
		private sealed class TokenRepositoryHolder
		{
			/// <summary>
			/// Le repository encapsulé
			/// </summary>
			public TokensContext Context;
		}

		/// <summary>
		/// Obtient/Défini les tokens encapsulés, sur le côté Client on utilise le <see cref="_clientTokenRepositoryCurrent"/> et sur le côté Serveur on utilise le <see cref="_serverTokenRepositoryCurrent"/>.
		/// </summary>
		public TokensContext TokensContext
		{
			get
			{
				// The side decides where the context lives. Client uses one static holder shared
				// by the whole process. Any other side, including when StandardParameters is null,
				// uses an AsyncLocal holder per async flow.
				if (StandardServiceParametersBase.StandardParameters?.Side == Configuration.Side.Client)
				{
					return _clientTokenRepositoryCurrent.Context;
				}
				else
				{
					return _serverTokenRepositoryCurrent.Value?.Context;
				}
			}
			set
			{
				if (StandardServiceParametersBase.StandardParameters?.Side != Configuration.Side.Client)
				{
					// The shared holder is emptied, not merely replaced. Async flows that
					// inherited this holder reference lose the old context as well.
					TokenRepositoryHolder currentHolder = _serverTokenRepositoryCurrent.Value;
					if (currentHolder != null)
					{
						currentHolder.Context = null;
					}
				}
				else
				{
					_clientTokenRepositoryCurrent.Context = null;
				}

				// Assigning null only performs the clearing above.
				if (value != null)
				{
					if (StandardServiceParametersBase.StandardParameters?.Side == Configuration.Side.Client)
					{
						_clientTokenRepositoryCurrent.Context = value;
					}
					else
					{
						// A new holder makes the context visible to this flow and the flows it
						// starts afterwards, not to flows still holding the old, emptied holder.
						_serverTokenRepositoryCurrent.Value = new TokenRepositoryHolder { Context = value };
					}
				}
			}
		}
	}
}
