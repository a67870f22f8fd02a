using System.Data.SqlClient;
using System;
using System.Globalization;
namespace Lanlavik.Data.SqlClient
{
    public static class SqlPasswordObfuscationHelper
    {
        private const string OBFUSCATED_PASSWORD_PREFIX = "#pass";

        public static bool IsPasswordObfuscated(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            else
            {
                return password.StartsWith(OBFUSCATED_PASSWORD_PREFIX, StringComparison.Ordinal);
            }
        }

        public static string ObfuscatePassword(string password)
        {
            // Null and empty input both return null, not an empty string.
            if (string.IsNullOrEmpty(password))
            {
                return null;
            }

            Random random = new Random();
            string obfuscatedPasswordRndPart = string.Empty;

            foreach (char currChar in password)
            {
                // For "ab" the text after the prefix is r1,'b',r2,'c', where r1 and r2 are random
                // codes from 65 to 121 (Next excludes 122). The encoded length is the prefix
                // length plus twice the password length.
                obfuscatedPasswordRndPart += ((char)(random.Next(65, 122))).ToString();
                obfuscatedPasswordRndPart += ((char)(currChar + 1)).ToString();
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", OBFUSCATED_PASSWORD_PREFIX, obfuscatedPasswordRndPart);
        }

        public static string DeobfuscatePassword(string obfuscatedPassword)
        {
            if (string.IsNullOrEmpty(obfuscatedPassword))
            {
                return null;
            }

            string password = string.Empty;

            if (IsPasswordObfuscated(obfuscatedPassword))
            {
                // Starts one past the prefix to skip the first random filler, then steps by two.
                // This reads only the shifted characters and subtracts one from each to restore
                // it.
                for (int i = OBFUSCATED_PASSWORD_PREFIX.Length + 1; i < obfuscatedPassword.Length; i += 2)
                {
                    password += ((char)(obfuscatedPassword[i] - 1)).ToString();
                }
            }
            else
            {
                password = obfuscatedPassword;
            }

            return password;
        }

        public static string DeobfuscateConnectionString(this string connectionString)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);

            if (!string.IsNullOrEmpty(sb.Password))
            {
                sb.Password = DeobfuscatePassword(sb.Password);
            }

            return sb.ConnectionString;
        }
    }
}
