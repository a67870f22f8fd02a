/*
 * Serves a user directory held entirely in an in-memory list that derived code fills through
 * RegisterUser, with no domain support. Authentication looks a login up among users that have no
 * domain or domain Id -1 and compares the stored password as plain text. It reports failures as
 * violations in the returned BusinessResult. Lookups and counts read the same list, while the
 * create, update, delete, password and domain operations only report an UnsupportedOperation
 * violation. The class declares its own IsAccessAllowed overloads, which hide the base versions
 * and grant every request, so the access checks inside its methods resolve to those.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Lanlavik.Progiciel.Data.Authentication
{
    [DataContract]
    public class UnsupportedDomainsUserDirectory : UserDirectoryBase
    {
        /// <summary>
        /// Backing store for every lookup, serialized as a data member; DataContractSerializer does
        /// not run constructors, so after deserialization the list comes from the serialized data
        /// rather than from the constructor.
        /// </summary>
        [DataMember]
        protected List<User> UsersList { get; private set; }
        /// <summary>
        /// Pattern for 1 to 90 characters drawn from word characters, the listed accented letters,
        /// underscore, dot and hyphen, anchored at both ends so the whole login must match.
        /// </summary>
        protected const string _Login = @"^[\wàáâãäåçèéêëìíîïðòóôõöùúûüýÿ_.-]{1,90}$";

        /// <summary>
        /// Starts with an empty list so RegisterUser and the lookups do not meet a null list on a
        /// newly constructed instance.
        /// </summary>
        public UnsupportedDomainsUserDirectory()
        {
            UsersList = new List<User>();
        }
        /// <summary>
        /// Appends without checking for an existing Id or login; with duplicates, the private
        /// GetUser returns the first registered match through First.
        /// </summary>
        protected void RegisterUser(Lanlavik.Progiciel.Data.Domain.User userInfo)
        {
            UsersList.Add(userInfo);
        }

        #region Authentication management
        /// <summary>
        /// Looks the login up with domainId null, so sign-in by login only finds users with no
        /// domain or domain Id -1. On failure it returns null, and the caller must read br, which
        /// then holds WrongPassword or UserLogOnNotFound.
        /// </summary>
        public override User AuthenticateUser(AuthenticationInfo authenticationUserInfo, out BusinessResult br)
        {
            br = new BusinessResult();

            Lanlavik.Progiciel.Data.Domain.User workingData = new Lanlavik.Progiciel.Data.Domain.User();
            // The out arguments replace both the BusinessResult created above and the placeholder
            // User, so only the private overload's outcome reaches the caller.
            if (AuthenticateUser(null, authenticationUserInfo.UserLogin, authenticationUserInfo.UserPass, out workingData, out br))
            {
                return workingData;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns true and the stored user only when a user is found and the passwords are equal
        /// under ordinal, case-sensitive comparison; each failure sets authenticatedUserInfo to
        /// null and adds exactly one violation.
        /// </summary>
        private bool AuthenticateUser(int? domainId, string Login, string userPassword, out Lanlavik.Progiciel.Data.Domain.User authenticatedUserInfo, out BusinessResult br)
        {
            br = new BusinessResult();

            User _authenticatedUserInfo = GetUser(Guid.Empty, Login, domainId);

            if (_authenticatedUserInfo != null)
            {
                // A null on either side is replaced by an empty string before comparing, so a
                // stored null password and a supplied null password compare as equal and sign-in
                // succeeds.
                if (_authenticatedUserInfo.Password == null)
                {
                    _authenticatedUserInfo.Password = string.Empty;
                }
                if (userPassword == null)
                {
                    userPassword = string.Empty;
                }
                // Ordinal comparison: a stored "Secret" and a supplied "secret" differ, so the
                // second is rejected with WrongPassword.
                if (string.Equals(_authenticatedUserInfo.Password, userPassword, StringComparison.Ordinal))
                {
                    authenticatedUserInfo = _authenticatedUserInfo;
                    return true;
                }
                else
                {
                    authenticatedUserInfo = null;
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.WrongPassword, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.WrongPassword");
                    return false;
                }
            }
            else
            {
                authenticatedUserInfo = null;
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserLogOnNotFound, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UserLogOnNotFound");
                return false;
            }
        }
        #endregion Authentication management

        #region Domains, users and groups management
        /// <summary>
        /// The domain and write operations from here on follow one shape: a fresh BusinessResult
        /// with one UnsupportedOperation violation, plus a neutral return value where one is
        /// required (Guid.Empty, null or false).
        /// </summary>
        public override void CreateDomain(DomainDescription domainInfo, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override System.Guid CreateUser(Lanlavik.Progiciel.Data.Domain.User userInfo, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
            return Guid.Empty;
        }

        public override void DeleteDomain(int domainId, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override void DeleteUser(System.Guid userId, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override IEnumerable<DomainDescription> GetDomains(out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
            return null;
        }

        public override DomainDescription GetDomain(int domainId, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
            return null;
        }

        /// <summary>
        /// The access check resolves to this class's IsAccessAllowed, which sets br and returns
        /// true. The lookup passes domainId 0, so besides an Id match it also finds a user whose
        /// login is the empty string and whose domain Id is 0; a miss yields null with
        /// UserIdNotFound.
        /// </summary>
        public override User GetUser(System.Guid userId, out BusinessResult br)
        {
            if (!IsAccessAllowed(Lanlavik.Progiciel.Data.Authentication.AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnallowedOperation");
                return null;
            }

            else
            {
                br = new BusinessResult();
                User workingUser = GetUser(userId, "", 0);
                if (workingUser == null)
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UserIdNotFound");
                    return null;
                }
                return workingUser;
            }
        }

        /// <summary>
        /// Scans UsersList for the first user that matches the Id, or matches the login ordinally
        /// within the domain scope. With a domainId, the login must belong to a user whose Domain
        /// is non-null with that Id; without one, the user must have no Domain or Domain Id -1.
        /// Example: login "jdoe" with domainId 3 finds only a jdoe in domain 3, while domainId null
        /// finds only a jdoe with no domain or domain -1.
        /// </summary>
        private User GetUser(Guid Id, string Login, int? domainId)
        {
            IEnumerable<User> result;
            if (domainId.HasValue)
            {
                result = UsersList.Cast<User>().Where<User>(
                    delegate (Lanlavik.Progiciel.Data.Domain.User shearchUser)
                    {
                        return (Lanlavik.GuidHelper.IsEqual(shearchUser.Id, Id)) ||
                            (string.Equals(shearchUser.Login, Login, StringComparison.Ordinal) && shearchUser.Domain != null && shearchUser.Domain.Id == domainId);
                    }
                    );
            }
            else
            {
                result = UsersList.Cast<User>().Where<User>(
                    delegate (Lanlavik.Progiciel.Data.Domain.User shearchUser)
                    {
                        return (Lanlavik.GuidHelper.IsEqual(shearchUser.Id, Id)) ||
                            (string.Equals(shearchUser.Login, Login, StringComparison.Ordinal) && (shearchUser.Domain == null || shearchUser.Domain.Id == -1));
                    }
                    );
            }

            // Returns null rather than throwing when nothing matches, which each public caller
            // turns into its own not-found violation.
            if (result.Any())
                return result.First();
            else
                return null;
        }
        /// <summary>
        /// Unlike AuthenticateUser, this passes a concrete domainId, so only users attached to that
        /// domain can match by login; a miss still returns null, with UserLogOnNotFound in br.
        /// </summary>
        public override User GetUser(int domainId, string userLogin, out BusinessResult br)
        {
            if (!IsAccessAllowed(Lanlavik.Progiciel.Data.Authentication.AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnallowedOperation");
                return null;
            }

            else
            {
                br = new BusinessResult();
                User workingUser = GetUser(Guid.Empty, userLogin, domainId);
                if (workingUser == null)
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserLogOnNotFound, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UserLogOnNotFound");
                }
                return workingUser;
            }
        }

        /// <summary>
        /// Ignores domainId and narrows the whole list with a chain of lazy filters. Login,
        /// FirstName, Email and LastName are each a regular expression applied with Regex.IsMatch
        /// when not null, and the Id filters only when it is not Guid.Empty. Users with a null
        /// value in a filtered field are dropped. Example: Login "^adm" keeps admin and
        /// administrator but drops sysadm, while an unanchored "adm" would keep all three.
        /// </summary>
        public override IEnumerable<User> GetUsers(int domainId, User filterUserInfo, out BusinessResult br)
        {
            if (!IsAccessAllowed(Lanlavik.Progiciel.Data.Authentication.AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnallowedOperation");
                return null;
            }

            else
            {
                br = new BusinessResult();

                IEnumerable<User> filteredUsers = UsersList.Select<User, User>((user) => user);

                // Nothing runs until the caller enumerates the result, so it reflects UsersList at
                // that moment, and an invalid pattern throws ArgumentException during enumeration
                // rather than here.
                IEnumerable<User> filteredLoginUsers = filterUserInfo.Login != null ? filteredUsers.Select<User, User>(user => user).Where(user => user.Login != null && Regex.IsMatch(user.Login, filterUserInfo.Login)) : filteredUsers.Select<User, User>(user => user);
                IEnumerable<User> filteredFirstNameUsers = filterUserInfo.FirstName != null ? filteredLoginUsers.Select<User, User>(user => user).Where(user => user.FirstName != null && Regex.IsMatch(user.FirstName.ToString(), filterUserInfo.FirstName)) : filteredLoginUsers.Select<User, User>(user => user);
                IEnumerable<User> filteredIdUsers = Lanlavik.GuidHelper.IsEqual(filterUserInfo.Id, Guid.Empty) ? filteredFirstNameUsers.Select<User, User>(user => user) : filteredFirstNameUsers.Where(user => Lanlavik.GuidHelper.IsEqual(filterUserInfo.Id, user.Id));
                IEnumerable<User> filteredEmailUsers = filterUserInfo.Email != null ? filteredIdUsers.Select<User, User>(user => user).Where(user => user.Email != null && Regex.IsMatch(user.Email, filterUserInfo.Email)) : filteredIdUsers.Select<User, User>(user => user);
                IEnumerable<User> filteredLastNameUsers = filterUserInfo.LastName != null ? filteredEmailUsers.Select<User, User>(user => user).Where(user => user.LastName != null && Regex.IsMatch(user.LastName, filterUserInfo.LastName)) : filteredEmailUsers.Select<User, User>(user => user);

                return filteredLastNameUsers;
            }
        }


        /// <summary>
        /// Ignores domainId and returns a Select projection over the whole list, so the caller sees
        /// every registered user through a lazy sequence rather than the List itself.
        /// </summary>
        public override IEnumerable<Lanlavik.Progiciel.Data.Domain.User> GetUsers(int domainId, out BusinessResult br)
        {
            if (!IsAccessAllowed(Lanlavik.Progiciel.Data.Authentication.AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnallowedOperation");
                return null;
            }

            else
            {
                br = new BusinessResult();
                IEnumerable<User> workingUser = UsersList.Select<User, User>(currentUser => currentUser);
                return workingUser;
            }
        }

        public override void UpdateDomain(DomainDescription domainInfo, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override void UpdateUser(Lanlavik.Progiciel.Data.Domain.User userInfo, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override void ChangePassword(System.Guid userId, string oldPassword, string newPassword, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override void ResetPassword(System.Guid userId, string newPassword, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override void ResetPassword(int domainId, string userLogin, string newPassword, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        public override bool HasDomainUniqueUser(int domainId, out User uniqueUser, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
            uniqueUser = null;
            return false;
        }


        #endregion Domains, users and groups management

        #region Feature properties
        /// <summary>
        /// Matches the rest of the class, where every domain operation reports UnsupportedOperation
        /// and sign-in looks only at users without a domain.
        /// </summary>
        public override bool AreDomainsSupported
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region access management
        public override void CreateUserDirectoryAdmin(User userDirectoryAdmin, out BusinessResult br)
        {
            br = new BusinessResult();
            br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnsupportedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnsupportedOperation");
        }

        /// <summary>
        /// The first two overloads fill in -1 for any domain and Guid.Empty for any user, then
        /// chain to the last, which grants every request. They hide the base versions, so calls
        /// made through a UserDirectoryBase reference still run the base check built on
        /// GetCurrentUser.
        /// </summary>
        public bool IsAccessAllowed(AccessLevel neededAccessLevel, out BusinessResult br)
        {
            return IsAccessAllowed(neededAccessLevel, -1, Guid.Empty, out br);
        }

        public bool IsAccessAllowed(AccessLevel neededAccessLevel, int targetDomainId, out BusinessResult br)
        {
            return IsAccessAllowed(neededAccessLevel, targetDomainId, Guid.Empty, out br);
        }

        public bool IsAccessAllowed(AccessLevel neededAccessLevel, int targetDomainId, Guid targetUserId, out BusinessResult br)
        {
            br = new BusinessResult();
            return true;
        }

        /// <summary>
        /// Counts every registered user and ignores domainId; br is replaced by a fresh result
        /// before returning.
        /// </summary>
        public override int GetUserCount(int domainId, out BusinessResult br)
        {
            br = new BusinessResult();
            if (!IsAccessAllowed(Lanlavik.Progiciel.Data.Authentication.AccessLevel.User, out br))
            {
                if (br == null)
                {
                    br = new BusinessResult();
                }
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.ApplicationResources, "Startup.Errors.UnallowedOperation");
                return 0;
            }

            else
            {
                br = new BusinessResult();
                return UsersList.Count();
            }
        }

        /// <summary>
        /// Returns the UsersList instance itself inside the result, unlike the Select projections
        /// of GetUsers, so a caller holding it sees later RegisterUser additions.
        /// </summary>
        public override BusinessResult<IEnumerable<User>> GetAllUsers()
        {
            return new BusinessResult<IEnumerable<User>>() { Value = UsersList };
        }

        /// <summary>
        /// Reports no user as application admin, whatever the Id.
        /// </summary>
        public override bool IsApplicationAdmin(Guid userId)
        {
            return false;
        }
        #endregion access management

    }
}
