using System;
using System.Data.SqlClient;
using System.Globalization;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Static helper class for password obfuscation / de-obfuscation
    /// </summary>
    public static class SqlPasswordObfuscationHelper
    {
        #region Constants

        private const String OBFUSCATED_PASSWORD_PREFIX = "#pass";

        #endregion Constants

        #region Methods

        /// <summary>
        /// Check if given password is obfuscated or not
        /// </summary>
        /// <param name="password">The password</param>
        /// <returns>true if password is obfuscated</returns>
        public static Boolean IsPasswordObfuscated(String password)
        {
            // Null or empty is never treated as encoded.
            if (String.IsNullOrEmpty(password))
            {
                return false;
            }
            return password.StartsWith(OBFUSCATED_PASSWORD_PREFIX, StringComparison.Ordinal);
        }

        /// <summary>
        /// Obfuscates a password
        /// </summary>
        /// <param name="password">Password to obfuscate</param>
        /// <returns>Obfuscated password</returns>
        public static String ObfuscatePassword(String password)
        {
            // Null or empty input gives null, not an empty string.
            if (String.IsNullOrEmpty(password))
            {
                return null;
            }

            // The noise changes on every call, so the same password encodes differently each time;
            // only the shifted characters are read back.
            Random random = new Random();
            String passwordMixedWithRandomChars = String.Empty;

            // creation of the mixed password
            foreach (Char currentChar in password)
            {
                passwordMixedWithRandomChars += ((Char)random.Next(65, 122)).ToString();
                passwordMixedWithRandomChars += ((Char)(currentChar + 1)).ToString();
            }

            // creation of the obfuscated password :
            // - passwordPrefix containing a string used as a section separator
            // - obfuscator chars used to introduce a noise to the password
            // - Coded  password with an offset regarding the original one
            return String.Format(CultureInfo.InvariantCulture, "{0}{1}", OBFUSCATED_PASSWORD_PREFIX, passwordMixedWithRandomChars);
        }

        /// <summary>
        /// De-obfuscates a password
        /// </summary>
        /// <param name="obfuscatedPassword">Password to de-obfuscate</param>
        /// <returns>De-obfuscated Password</returns>
        public static String DeobfuscatePassword(String obfuscatedPassword)
        {
            // Null or empty input gives null.
            if (String.IsNullOrEmpty(obfuscatedPassword))
            {
                return null;
            }

            String passwordDeobfuscated = String.Empty; ;

            // A value without the prefix is returned unchanged.
            if (IsPasswordObfuscated(obfuscatedPassword))
            {
                // We decode each chars of the password
                // The real chars are the ones in odd position (position 1,3,5...) after the prefix
                for (Int32 idChar = (OBFUSCATED_PASSWORD_PREFIX.Length + 1); idChar < obfuscatedPassword.Length; idChar = idChar + 2)
                {
                    passwordDeobfuscated = passwordDeobfuscated + ((Char)(obfuscatedPassword[idChar] - 1)).ToString();
                }
            }
            else
            {
                passwordDeobfuscated = obfuscatedPassword;
            }

            return passwordDeobfuscated;
        }

        /// <summary>
        /// De-obfuscates a connection string
        /// </summary>
        /// <param name="connectionString">Connection string to de-obfuscate</param>
        /// <returns>Deobfuscated Connection string</returns>
        public static String DeobfuscateConnectionString(String connectionString)
        {
            // Parses the whole string, so an invalid connection string throws here.
            SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

            // An empty or missing password is left untouched.
            if (!String.IsNullOrEmpty(sqlConnectionStringBuilder.Password))
            {
                sqlConnectionStringBuilder.Password = DeobfuscatePassword(sqlConnectionStringBuilder.Password);
            }

            return sqlConnectionStringBuilder.ConnectionString;
        }

        #endregion Methods
    }
}
