using System;
using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.Startup
{
    /// <summary>
    /// All supported authentication mode.
    /// </summary>
    [Flags]
    public enum AuthenticationModes
    {
        /// <summary>
        /// No authentication, domains selection by user interface only.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Authentication using application platform account.
        /// </summary>
        ApplicationAccount = 0x01,
        /// <summary>
        /// Authentication using Microsoft consumer account.
        /// </summary>
        MicrosoftPersonalAccount = 0x02,
        /// <summary>
        /// Authentication using Microsoft enterprise account.
        /// </summary>
        MicrosoftWorkOrSchoolAccount = 0x04,
        /// <summary>
        /// Authentication using Microsoft account only.
        /// </summary>
        AzureAD = MicrosoftPersonalAccount | MicrosoftWorkOrSchoolAccount,
        /// <summary>
        /// Authentication using any supported mode.
        /// </summary>
        All = ApplicationAccount | MicrosoftPersonalAccount | MicrosoftWorkOrSchoolAccount,
    }
}
