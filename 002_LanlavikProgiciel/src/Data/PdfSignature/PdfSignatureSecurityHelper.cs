using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using System.Text;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Rights;
using Lanlavik.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// Classe de sécurité pour le chiffrement de l'identifiant et code (ou mot de passe) pour la signature Pdf.    
    ///</summary>
    internal class PdfSignatureSecurityHelper
    {
        /// <summary>
        /// Appended after the parameters, so the derived key changes whenever this value or the
        /// radical changes.
        /// </summary>
        private const string _basekey = @"BASE_KEY_PLACEHOLDER";

        /// <summary>
        /// Méthode de retour d'un label chiffré à partir d'un label.
        /// </summary>
        /// <param name="label">Le label à chiffrer.</param>
        /// <param name="radicalApplication">Le radical de l'application.</param>
        /// <returns>Le label chiffré résultant.</returns>
        internal static string CryptLabel(string label, string radicalApplication)
        {
            // Both arguments must be non-empty before the key is derived.
            Requires.NotNullOrEmpty(label, @"label");
            Requires.NotNullOrEmpty(radicalApplication, @"radicalApplication");
            string cryptKey = GenerateEncryptingString(new[] { radicalApplication });
            // The derived string is turned into key bytes with ASCII, so any character outside
            // ASCII becomes a question mark.
            return SymetricCryptography.EncryptWithAesToString(label, System.Text.Encoding.ASCII.GetBytes(cryptKey));
        }

        /// <summary>
        /// Méthode de retour d'un label déchiffré à partir d'un label chiffré.
        /// </summary>
        /// <param name="encryptedLabel">Le label chiffré à déchiffrer.</param>
        /// <param name="radicalApplication">Le radical de l'application.</param>
        /// <returns>Le label déchiffré résultant.</returns>
        internal static string DecryptLabel(string encryptedLabel, string radicalApplication)
        {
            Requires.NotNullOrEmpty(encryptedLabel, @"encryptedLabel");
            Requires.NotNullOrEmpty(radicalApplication, @"radicalApplication");
            // Decryption needs the same radical as encryption, or the derived key differs.
            string decryptkey = GenerateEncryptingString(new[] { radicalApplication });
            return SymetricCryptography.DecryptWithAesFromString(encryptedLabel, System.Text.Encoding.ASCII.GetBytes(decryptkey)); 
        }

        /// <summary>
        /// Méthode de longueur variable permettant de construire la clé de chiffrement à partir de paramètres et d'un base de chaîne de cryptage.
        /// </summary>
        /// <param name="parameters">Les paramètres utilisés pour construire la clé de chiffrement.</param>
        /// <returns>La chaîne de chiffre résultante servant de clé de chiffrement.</returns>
        private static string GenerateEncryptingString(string[] parameters)
        {
            // Parameters are joined in array order with no separator, so the order matters:
            // radical "IW" gives "IW" followed by the base key.
            Requires.NotNull(parameters, @"parameters");
            
            //par précaution
            var result = string.Empty;
            try
            {
                //Concaténation du basekey et des paramètres en 1 string.
                var param = new StringBuilder();
                foreach (var parameter in parameters)
                {
                    param.Append(parameter);
                }
                param.Append(_basekey);
                var serializedParameters = param.ToString();

                // The joined string is itself encrypted and the result serves as the key text.
                result = SymetricCryptography.EncryptString(serializedParameters);
            }
            catch (CryptographicException)
            {
                //vide volontaire.
            }
            // If encryption fails, an empty string is returned and callers receive no exception.
            return result;
        }
    }
}
