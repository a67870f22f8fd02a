/*
 * Data contracts exchanged during authentication and password change. AuthenticationInfo and
 * ChangePasswordInfo store each password set through a public property in two forms: a
 * SecureString for client-side use, and a string in a private field that is encrypted with
 * PasswordHelper.CryptPassword when the static AuthenticationInfo.EncryptPassword flag is on. The
 * public property and the internal Encrypted property read the same field, so both serialize the
 * stored form, and setting the internal one skips encryption and leaves the SecureString
 * untouched. AuthenticationResult carries the user and tokens back, and ClientAuthenticationInfo
 * adds a client id.
 */
using System;


using System.Runtime.Serialization;
using Lanlavik.Data;
using System.Security;
using Lanlavik.Security;

namespace Lanlavik.Progiciel.Data.Domain
{
    // DOMAIN INFO
    [DataContract]
    [KnownType(typeof(ClientAuthenticationInfo))]
    public class AuthenticationInfo
    {
        /// <summary>
        /// Process-wide switch, also read by ChangePasswordInfo. It is checked when a password is
        /// assigned, so changing it does not re-encrypt values already stored.
        /// </summary>
        public static bool EncryptPassword = false;
        private string _encryptedUserPass;

        public AuthenticationInfo()
        {
            // -1 stands for no domain. A DataContract deserializer does not run this constructor,
            // so a payload without DomainId yields 0 instead.
            DomainId = -1;
        }

        [DataMember]
        public int DomainId { get; set; }
        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string UserLogin { get; set; }

        [DataMember]
        public string UserPass
        {
            get
            {
                return _encryptedUserPass;
            }
            set
            {
                // A null value becomes an empty SecureString here. With encryption off, the branch
                // below stores null as is; with encryption on, null is encrypted as an empty
                // string.
                ClientPassword = SecureStringHelper.ConvertToSecureString(value ?? string.Empty);
                if (EncryptPassword)
                {
                    _encryptedUserPass = PasswordHelper.CryptPassword(value ?? string.Empty);
                }
                else
                {
                    _encryptedUserPass = value;
                }
            }
        }
        public SecureString ClientPassword { get; set; }

        /// <summary>
        /// Exposes the same backing field as UserPass under a second data member. Assigning it
        /// stores the value verbatim and leaves ClientPassword unchanged.
        /// </summary>
        [DataMember]
        internal string EncryptedUserPass
        {
            get
            {
                return _encryptedUserPass;
            }
            set
            {
                _encryptedUserPass = value;
            }
        }

        /// <summary>
        /// Members with an explicit Order are serialized after the unordered ones, in the sequence
        /// 6, 7, 8, 9, 10.
        /// </summary>
        [DataMember(Order = 8)]
        public string IdToken { get; set; }
        [DataMember(Order = 7)]
        public string AccessToken { get; set; }
        [DataMember(Order = 9)]
        public string RefreshToken { get; set; }
        [DataMember(Order = 10)]
        public bool UseRefreshToken { get; set; }
        [DataMember(Order = 6)]
        public string MsGraphAccessToken { get; set; }

        internal bool CheckedAccess { get; set; }

    }

    [DataContract]
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
            // Defaults to true, so a result built without setting this flag reports the domain as
            // initialized.
            IsApplicationDomainInitialized = true;
        }

        [DataMember]
        public User User { get; set; }

        [DataMember]
        public string AccessToken { get; set; }

        [DataMember(Order=4)]
        public string RefreshToken { get; set; }

        [DataMember]
        public bool IsApplicationDomainInitialized { get; set; }
    }
    
    [DataContract]
    [Serializable]
    public class AuthenticationSpecificCases
    {
        [DataMember]
        public System.Collections.ObjectModel.Collection<UserLocation> UniqueUsersList { get; set; }

        [DataMember]
        public DomainUsersState DomainUsersState { get; set; }

        [DataMember]
        public bool IsMonoDomain { get; set; }
    }

    [DataContract]
    [KnownType(typeof(ClientAuthenticationInfo))]
    public class ChangePasswordInfo
    {
        private string _encryptedUserOldPassword;
        private string _encryptedUserNewPassword;

        [DataMember]
        public string UserLogin { get; set; }

        [DataMember]
        public string UserOldPassword
        {
            get
            {
                return _encryptedUserOldPassword;
            }
            set
            {
                OldClientPassword = SecureStringHelper.ConvertToSecureString(value ?? string.Empty);
                // Uses the AuthenticationInfo flag, so both classes switch encryption on or off
                // together.
                if (AuthenticationInfo.EncryptPassword)
                {
                    _encryptedUserOldPassword = PasswordHelper.CryptPassword(value ?? string.Empty);
                }
                else
                {
                    _encryptedUserOldPassword = value;
                }
            }
        }

        public SecureString OldClientPassword { get; set; }

        [DataMember]
        internal string EncryptedUserOldPassword
        {
            get
            {
                return _encryptedUserOldPassword;
            }
            set
            {
                _encryptedUserOldPassword = value;
            }
        }

        [DataMember]
        public string UserNewPassword
        {
            get
            {
                return _encryptedUserNewPassword;
            }
            set
            {
                NewClientPassword = SecureStringHelper.ConvertToSecureString(value ?? string.Empty);
                if (AuthenticationInfo.EncryptPassword)
                {
                    _encryptedUserNewPassword = PasswordHelper.CryptPassword(value ?? string.Empty);
                }
                else
                {
                    _encryptedUserNewPassword = value;
                }
            }
        }

        public SecureString NewClientPassword { get; set; }

        [DataMember]
        internal string EncryptedUserNewPassword
        {
            get
            {
                return _encryptedUserNewPassword;
            }
            set
            {
                _encryptedUserNewPassword = value;
            }
        }
    }

    [DataContract]
    public class ClientAuthenticationInfo : AuthenticationInfo
    {
        public ClientAuthenticationInfo() : base()
        {
        }

        [DataMember]
        public string ClientId { get; set; }
    }
}
