using System;

using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Can be use in the CustomLicenceWarningHandling event, parameter of ProgicielConfigurationSettings.
    /// </summary>
    public class UserCanHandleLicenceWarningEventArgs
        : EventArgs
    {
        /// <summary>
        /// Record an authenticated User.
        /// </summary>
        /// <value>A User being authenticated.</value>
        public User AuthenticatedUser { get; set; }
        /// <summary>
        /// Record a licence.
        /// </summary>
        /// <value>A Licence.</value>
        public InstalledLicence Licence { get; set; }
        /// <summary>
        /// Record a boolean based on a User to know if he can or not handle licence warning.
        /// </summary>
        /// <value>A Boolean if the Authenticated User can handle licence warning.</value>
        public bool UserCanHandleLicenceWarnings { get; set; }
    }
}
