using System.Text;

using Lanlavik.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Authentication
{
	/// <summary>
	/// Cette classe représente un helper dédié aux méthodes spécifique d'authentification.
	/// </summary>
	public static class AuthenticationHelper
	{
		/// <summary>
		/// Cette valeur va permettre l'encryption ou le décryptage du libellé d'un jeu de données.
		/// </summary>
		private const string _basekey = "BASE_KEY_PLACEHOLDER";


		/// <summary>
		/// Cette méthode va décrypter un libellé à partir d'une clé dérivée du domaine et du radical.
		/// </summary>
		/// <param name="encryptedLabel">Le libellé s'extrayant d'un jeu de données.</param>
		/// <param name="domainId">L'idenfitifant du domaine qui sert de clé pour le décryptage.</param>
		/// <param name="radicalApplication">Le radical du progiciel qui sert de clé pour le décryptage.</param>
		/// <returns>Retourne une valeurs représentant la clé secrète.</returns>
		public static string DecryptSecret(string encryptedLabel, int domainId, RadicalApplication radicalApplication)
		{
			// Decryption rebuilds the key from the same domain id and radical used by CryptSecret;
			// if either differs, the stored value cannot be read back.
			string cryptingString = GenerateSecretEncryptingString(domainId, radicalApplication.ToString());

			// Un login / mot de passe, identifiant Windows ou identifiant Sql Server
			return SymetricCryptography.DecryptWithAesFromString(encryptedLabel, Encoding.ASCII.GetBytes(cryptingString));
		}
		/// <summary>
		/// Cette méthode va crypter un libellé à partir d'une clé dérivée du domaine et du radical.
		/// </summary>
		/// <param name="label">Le libellé s'extrayant d'un jeu de données.</param>
		/// <param name="domainId">L'idenfitifant du domaine qui sert de clé pour le cryptage.</param>
		/// <param name="radicalApplication">Le radical du progiciel qui sert de clé pour le cryptage.</param>
		/// <returns>Retourne une valeurs représentant la clé secrète.</returns>
		internal static string CryptSecret(string label, int domainId, RadicalApplication radicalApplication)
		{
			string cryptingString = GenerateSecretEncryptingString(domainId, radicalApplication.ToString());

			// Un login / mot de passe, identifiant Windows ou identifiant Sql Server
			return SymetricCryptography.EncryptWithAesToString(label, Encoding.ASCII.GetBytes(cryptingString));
		}

		/// <summary>
		/// Cette méthode va permettre de transformer un clé secrète basée sur des données sensibles...
		/// Mes valeurs sont ajouter dans un StringBuilder, une chaine de caractères est récupéré et encrypté.
		/// </summary>
		/// <param name="domaineId">L'identifiant du domaine.</param>
		/// <param name="radicalApplication">Le radical de l'application.</param>
		/// <returns>Retourne une chaine de caractères représentant une clé secrète.</returns>
		private static string GenerateSecretEncryptingString(int domaineId, string radicalApplication)
		{
			// The radical comes from an enum's ToString, so it is never empty; an undefined value
			// gives its number.
			Requires.NotNullOrEmpty(radicalApplication, "radicalApplication");

			string result = string.Empty;
			try
			{
				StringBuilder sb = new StringBuilder();
				// Example: domain 12 and radical X give "12X" followed by the base key; the order
				// must stay the same for existing secrets to decrypt.
				sb.Append(domaineId);
				sb.Append(radicalApplication);
				sb.Append(_basekey);

				string toAES256 = sb.ToString();
				// The combined string is itself encrypted, and that result is the key text passed
				// to the AES calls as ASCII bytes.
				result = SymetricCryptography.EncryptString(toAES256);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
                // Non déclanché l'exception
            }

			// If key generation throws a CryptographicException, this returns an empty string and
			// the AES calls then run with an empty key.
			return result;
		}
	}
}
