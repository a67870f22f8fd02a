using System.Globalization;
using System.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Domain
{
    public static class DomainHelper
    {
        /// <summary>
        /// Encapsulate part of user login with domain name to get a new valid domain login
        /// </summary>
		public static string BuildFullLogin(User user)
		{
			// Without a named domain the bare login is returned, so a login with no domain never
			// gets a leading '.'.
			if (user.Domain != null && !string.IsNullOrEmpty(user.Domain.Name))
			{
				return BuildFullLogin(user.Domain.Name, user.Login);
			}
			else
			{
				return user.Login;
			}
		}

        public static string BuildFullLogin(string domainName, string userLogin)
        {
            // For example, domain "ACME" and login "jdoe" give "ACME.jdoe"; a null part formats as
            // empty text.
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", domainName, userLogin);
        }
    }
}
