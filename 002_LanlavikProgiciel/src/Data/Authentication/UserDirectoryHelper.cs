using System;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using Lanlavik.Diagnostics;
using Lanlavik.Progiciel.Authentication;

namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// Helper methods for the UserDirectoryory
    /// </summary>
    public static class UserDirectoryHelper
    {
        /// <summary>
        /// Generates the user login.
        /// </summary>
        /// <param name="firstName">First Name.</param>
        /// <param name="lastName">Last Name.</param>
        public static string GenerateUserLogin(string firstName, string lastName)
        {
            //On initialise un login
            string login = String.Empty;
            //Si un des deux est vide,cela ne sert à rien
            if (String.IsNullOrEmpty(firstName) || String.IsNullOrEmpty(lastName))
            {
                // An empty login is returned when either name is null or empty, so callers must
                // test for an empty string rather than null.
                return login;
            }
            //Concaténation des deux
            login = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", firstName, lastName);
            //On enlève les espaces
            login = login.Replace(" ", String.Empty);
            //On enlève les tirets
            login = login.Replace("-", String.Empty);
            //On enlève également les apostrophes
            login = login.Replace("'", String.Empty);
            //et les accents
            login = RemoveDiacritics(login);

            // Lowercased with the invariant culture so the login does not depend on the machine
            // locale; for example "Jean-Luc" and "D'Arc" give "jeanluc.darc".
            return login.ToLowerInvariant();
        }
        /// <summary>
        /// Supprime les accents
        /// </summary>
        static string RemoveDiacritics(string stIn)
        {
            // FormD splits accented letters into base letter plus combining mark, so the loop can
            // drop the marks; "é" becomes "e" followed by a combining acute.
            string stFormD = stIn.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int ich = 0; ich < stFormD.Length; ich++)
            {
                UnicodeCategory uc = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
                // Only non-spacing marks are dropped; letters with no decomposition, such as "ø",
                // pass through unchanged.
                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(stFormD[ich]);
                }
            }

            // Recomposed to FormC so any remaining combinations go back to single code points.
            return (sb.ToString().Normalize(NormalizationForm.FormC));
        }

        /// <summary>
        /// Generates the user password.
        /// </summary>
        /// <param name="passwordLength">Length of the password.</param>
        public static string GenerateUserPassword(int passwordLength)
        {
            // The default overload draws from a cryptographic generator instead of a time-seeded
            // Random.
            return (UserDirectoryHelper.GenerateUserPassword(passwordLength, new CryptoRandom()));
        }

        /// <summary>
        /// Generates the user password.
        /// </summary>
        /// <param name="passwordLength">Length of the password.</param>
        /// <param name="randomizer">Randomizer.</param>
        public static string GenerateUserPassword(int passwordLength, Random randomizer)
        {
            // The length is not checked here; its rules belong to PasswordRulesHelper.
            return PasswordRulesHelper.GeneratePasswordValue(passwordLength, randomizer);
        }

        /// <summary>
        /// Randomizer backed by a cryptographic random number generator.
        /// </summary>
        private sealed class CryptoRandom : Random
        {
            private readonly RandomNumberGenerator _generator = RandomNumberGenerator.Create();

            protected override double Sample()
            {
                byte[] buffer = new byte[8];
                _generator.GetBytes(buffer);
                // The top 53 bits of a random ulong divided by 2^53 give a double in [0, 1), as
                // Random.Sample requires; 53 is the double mantissa precision, so every step is
                // exactly representable.
                return (BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
            }

            public override int Next()
            {
                // Sample is below 1, so the result is in [0, int.MaxValue - 1], which keeps Next's
                // contract of being less than int.MaxValue.
                return (int)(Sample() * int.MaxValue);
            }

            public override void NextBytes(byte[] buffer)
            {
                // Bytes come straight from the crypto generator and skip the double conversion.
                _generator.GetBytes(buffer);
            }
        }
    }
}
