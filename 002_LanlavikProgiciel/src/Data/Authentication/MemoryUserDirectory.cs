/*
 * Keeps domains and users in memory and runs the user directory operations on them:
 * authentication, creation, update, deletion, lookup and password changes. Domains live in the
 * serialized DomainsList and users in the inherited UsersList. The private lookups (GetDomain by
 * name or Id, and GetUser) search those lists. GetUser returns copies made by CloneUser, so public
 * methods that change stored data first find the stored entry by Id and edit it there. The
 * directory operations report their outcome through a BusinessResult whose violations carry an
 * error kind and a message key, and many of them begin with an IsAccessAllowed check. When
 * EncryptsPassword is set, passwords are stored through EncodePassword and checked with
 * PasswordHelper; otherwise they are stored and compared as plain ordinal strings.
 */
using Lanlavik;
using Lanlavik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Security;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Authentication
{
	/// <summary>
    /// Mémoire de noms de domaine et d'utilisateurs.
    /// </summary>
    [DataContract]
    public class MemoryUserDirectory : UnsupportedDomainsUserDirectory
    {
        #region Variables

        /// <summary>
        /// Anchored pattern for a domain name of 1 to 90 characters, none of them a space:
        /// "Sales-Team" passes, while "Sales Team" and "" fail. UpdateDomain checks new names
        /// against it, while CreateDomain only rejects a null or empty name.
        /// </summary>
        protected const string _DomainName_50 = "^[^ ]{1,90}$";

        /// <summary>
        /// Stored domain instances, serialized as a data member. The private GetDomain lookups
        /// return these objects themselves rather than copies, so a change made to a returned
        /// domain changes the stored one, which UpdateDomain relies on.
        /// </summary>
        [DataMember()]
        protected List<DomainDescription> DomainsList { get; private set; }

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Starts with an empty domain list. DataContractSerializer does not call constructors, so
        /// a deserialized instance gets DomainsList only from the serialized data.
        /// </summary>
        public MemoryUserDirectory()
        {
            DomainsList = new List<DomainDescription>();
        }

        #endregion Constructor

        #region Internal methods

        /// <summary>
        /// Adds a domain for derived classes with no access, name or duplicate-Id check, unlike
        /// CreateDomain; if an Id is then duplicated, GetDomain(int) returns whichever matching
        /// entry was added first.
        /// </summary>
        protected void RegisterDomain(DomainDescription domainInfo)
        {
            DomainsList.Add(domainInfo);
        }

        /// <summary>
        /// Obtient le domaine portant le nom spécifié dans la liste des domaines courants.
        /// </summary>
        /// <param name="domainName">Nom du domaine à rechercher.</param>
        /// <returns>Le domaine portant le nom spécifié, ou null si le domaine n'est pas connu.</returns>
        private DomainDescription GetDomain(string domainName)
        {
            // Name matching is ordinal and case-sensitive, so "Sales" does not find "sales". Names
            // are not kept unique, so when several domains share a name, the first one in
            // insertion order is returned.
            IEnumerable<DomainDescription> currentDomainColl = from DomainDescription currentDomain in DomainsList
                                                               where String.Equals(currentDomain.Name, domainName, StringComparison.Ordinal)
                                                               select currentDomain;

            if (!currentDomainColl.Any())
            {
                return null;
            }
            return currentDomainColl.First();
        }

        /// <summary>
        /// Obtient le domaine portant l'identifiant spécifié dans la liste des domaines courants.
        /// </summary>
        /// <param name="domainId">Identifiant du domaine à rechercher.</param>
        /// <returns>Le domaine portant l'identifiant spécifié, ou null si le domaine n'est pas connu.</returns>
        private DomainDescription GetDomain(int domainId)
        {
            // Same lookup keyed on Id; CreateDomain refuses duplicate Ids, so for domains added
            // that way at most one entry matches.
            IEnumerable<DomainDescription> currentDomainColl = from DomainDescription currentDomain in DomainsList
                                                               where currentDomain.Id == domainId
                                                               select currentDomain;

            if (!currentDomainColl.Any())
            {
                return null;
            }
            return currentDomainColl.First();
        }

        /// <summary>
        /// Obtient l'utilisateur de domaine portant le login spécifié dans la liste des utilisateurs courants.
        /// </summary>
        /// <param name="Id">Identifiant de l'utilisateur dont le login est spécifié.</param>
        /// <param name="Login">Login de l'utilisateur à rechercher.</param>
        /// <param name="domainId">Identifiant du domaine de l'utilisateur à rechercher.</param>
        /// <returns>L'utilisateur de domaine portant le nom d'utilisateur spécifié, ou null si l'utilisateur n'existe pas ou si l'identifiant de son domaine n'est pas null et si le domaine n'existe pas.</returns>
        private User GetUser(Guid Id, string Login, int? domainId)
        {
            // A null login ends the lookup at once, even when Id alone would identify a user.
            if (Login is null)
            {
                return null;
            }

            IEnumerable<User> currentUserColl;
            // Without a domain Id, a user matches on Id or, among users with no domain, on login.
            // Lookups by Id elsewhere in this class pass an empty login and a null domain Id.
            if (domainId == null)
            {
                currentUserColl = from User shearchUser in UsersList
                                  where GuidHelper.IsEqual(shearchUser.Id, Id)
                                     || (shearchUser.Domain == null && String.Equals(shearchUser.Login, Login, StringComparison.Ordinal))
                                  select shearchUser;
            }
            else
            {
                // With a domain Id, a user matches on Id anywhere in the list, or on an ordinal
                // login match among the users of that domain; a user with the same login in
                // another domain does not count.
                currentUserColl = from User shearchUser in UsersList
                                  where GuidHelper.IsEqual(shearchUser.Id, Id)
                                        || (shearchUser.Domain != null
                                            && (shearchUser.Domain.Id == domainId)
                                            && String.Equals(shearchUser.Login, Login, StringComparison.Ordinal))
                                  select shearchUser;
            }

            // The first match is returned as a copy, so callers can change the result without
            // touching UsersList.
            if (currentUserColl.Any())
            {
                return CloneUser(currentUserColl.First());
            }
            else
            {
                // Fallback when nothing matched: a login made of a domain name, a dot and a user
                // login is read as domain-qualified. The pattern needs 1 to 50 non-space
                // characters, a dot, then at least one non-space character, and is not anchored at
                // the end. The domainId argument plays no part in this branch.
                string patternLoginWithDomain = @"^([^ ]{1,50})\.([^ ]{1,90})";
                Regex regexLoginWithDomain = new Regex(patternLoginWithDomain, RegexOptions.IgnoreCase);
                Match match = regexLoginWithDomain.Match(Login);
                if (match.Success)
                {
                    // The split is on the first dot, so the domain part never contains a dot while
                    // the user part may.
                    string domainName = Login.Split('.')[0];
                    // Takes everything after the first dot: for "sales.jdoe" (length 10) the
                    // domain part is "sales" (length 5), so Substring(6, 4) gives "jdoe".
                    string loginUserName = Login.Substring(domainName.Length + 1, Login.Length - domainName.Length - 1);
                    // An unknown domain name gives null without searching users.
                    DomainDescription currentDomain = GetDomain(domainName);
                    if (currentDomain is null)
                    {
                        return null;
                    }
                    else
                    {
                        // Matches on the Name carried by each user's own Domain object and on the
                        // exact login, so for "sales.jdoe" it finds user "jdoe" whose Domain.Name
                        // is "sales".
                        currentUserColl = from User shearchUser in UsersList
                                          where shearchUser.Domain != null
                                                && (shearchUser.Domain.Name == Login.Split('.')[0])
                                                && String.Equals(shearchUser.Login, loginUserName, StringComparison.Ordinal)
                                          select shearchUser;

                        if (!currentUserColl.Any())
                        {
                            return null;
                        }
                        return CloneUser(currentUserColl.First());
                    }
                }
                else
                {
                    // A login with no dot fails the pattern and matches no one.
                    return null;
                }
            }
        }

        /// <summary>
        /// Clone un utilisateur.
        /// </summary>
        /// <param name="userToClone">Utilisateur à cloner.</param>
        /// <returns>Clone de l'utilisateur spécifié.</returns>
        private User CloneUser(User userToClone)
        {
            // Copies are built field by field, with a fresh DomainDescription holding only Id and
            // Name, so a returned user shares no Domain object with stored data.
            if (userToClone.Domain != null)
            {
                User newUser = new User { ClientId = userToClone.ClientId, Login = userToClone.Login, Email = userToClone.Email, FirstName = userToClone.FirstName, IsRoot = userToClone.IsRoot, IsApplicationAdmin = userToClone.IsApplicationAdmin, LastName = userToClone.LastName, Id = userToClone.Id, Password = userToClone.Password };
                newUser.Domain = new DomainDescription { Id = userToClone.Domain.Id, Name = userToClone.Domain.Name };
                return newUser;
            }

            // A user without a domain is copied with ClientId set to null, and IsApplicationAdmin
            // is not copied, so it keeps the value a new User starts with.
            return new User { ClientId = null, Login = userToClone.Login, Email = userToClone.Email, FirstName = userToClone.FirstName, IsRoot = userToClone.IsRoot, LastName = userToClone.LastName, Id = userToClone.Id, Password = userToClone.Password, Domain = null };
        }
        #endregion Internal methods

        #region Passwords encoding properties and methods

        /// <summary>
        /// Obtient ou définit une valeur qui indique si les mots de passe sont cryptés ou non.
        /// </summary>
        public bool EncryptsPassword
        {
            get
            {
                return this._encryptsPassword;
            }
            set
            {
                // Assigning the current value changes nothing. EncodePassword, the private
                // AuthenticateUser and ChangeUserPassword read this setting at call time, so
                // passwords stored before a switch are then compared under the new setting.
                if (this._encryptsPassword != value)
                {
                    this._encryptsPassword = value;
                }
            }
        }

        /// <summary>
        /// Off by default: passwords are then stored and compared as given.
        /// </summary>
        private bool _encryptsPassword = false;

        /// <summary>
        /// Convertit le mot de passe spécifié en fonction des directives de cryptage des mots de passe employées par l'annuaire d'utilisateurs.
        /// </summary>
        /// <param name="pass">Mot de passe à crypter.</param>
        /// <returns>Une chaîne de caractères représentant le résultat du cryptage du mot de passe spécifié.</returns>
        protected string EncodePassword(string pass)
        {
            // With encryption on, a null password stays null instead of being passed to
            // PasswordHelper; with it off, any value, null included, is returned unchanged.
            if (this._encryptsPassword)
            {
                return pass is null ? null : PasswordHelper.EncodePassword(pass);
            }

            return pass;
        }
        #endregion Passwords encoding properties and methods

        #region IUserDirectory Members

        public override User AuthenticateUser(AuthenticationInfo authenticationUserInfo, out BusinessResult br)
        {
            // Fresh result for the whole call; each branch below either keeps it or replaces it
            // with the result of the helper it calls, so the violations returned come from the
            // step that failed.
            br = new BusinessResult();

            int? domainId = null;

            User domainUser = new User();

            // A DomainId of -1 means no domain was given by Id; any other value must name an
            // existing domain.
            if (authenticationUserInfo.DomainId != -1)
            {
                if (GetDomain(authenticationUserInfo.DomainId, out br) != null)
                {
                    domainId = authenticationUserInfo.DomainId;

                    // On success domainUser holds the authenticated copy; on failure the caller
                    // gets the private method's br with its violation.
                    if (!AuthenticateUser(domainId, authenticationUserInfo.UserLogin, authenticationUserInfo.UserPass, out domainUser, out br))
                    {
                        return null;
                    }
                }
                else
                {
                    // GetDomain(int, out br) has already set br to a result holding
                    // DomainIdNotFound.
                    return null;
                }
            }
            else
            {
                // Without a domain Id, a non-empty DomainName is resolved to an Id by ordinal,
                // case-sensitive comparison; when several domains share the name, the earliest
                // added one is used.
                if (!string.IsNullOrEmpty(authenticationUserInfo.DomainName))
                {
                    IEnumerable<int> currentUserDomainIdCol = from DomainDescription domain in DomainsList
                                                              where String.Equals(domain.Name, authenticationUserInfo.DomainName, StringComparison.Ordinal)
                                                              select domain.Id;

                    if (!currentUserDomainIdCol.Any())
                    {
                        // The violation goes into the fresh br created at the start of the call.
                        br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainNameNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainNameNotFound");
                        return null;
                    }
                    domainId = currentUserDomainIdCol.First();

                    if (!AuthenticateUser(domainId, authenticationUserInfo.UserLogin, authenticationUserInfo.UserPass, out domainUser, out br))
                    {
                        return null;
                    }
                }
                else
                {
                    // With neither Id nor name, the login is first looked up among users with no
                    // domain, or as "domain.login" through the dotted fallback of GetUser, and an
                    // unknown login is reported as UserLogOnNotFound.
                    domainUser = GetUser(Guid.Empty, authenticationUserInfo.UserLogin, null);

                    if (domainUser == null)
                    {
                        br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserLogOnNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserLogOnNotFound");
                        return null;
                    }

                    // The private AuthenticateUser repeats the lookup with a null domain Id and
                    // checks the password; its out user replaces the one found just above, and on
                    // failure its br carries the violation.
                    if (!AuthenticateUser(domainId, authenticationUserInfo.UserLogin, authenticationUserInfo.UserPass, out domainUser, out br))
                    {
                        return null;
                    }
                }
            }

            // On success this is the copy made by GetUser, with its Password field as stored.
            return domainUser;
        }

        /// <summary>
        /// Authentifie l'utilisateur en vérifiant son nom de domaine/nom d'utilisateur et son mot de passe.
        /// </summary>
        /// <param name="domainId">Identifiant du domaine de l'utilisateur.</param>
        /// <param name="Login">Login de l'utilisateur.</param>
        /// <param name="userPassword">Mot de passe de l'utilisateur.</param>
        /// <param name="authenticatedUserInfo">L'utilisateur authentifié en cas de succès de l'opération, null en cas d'échec.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Etat du processus d'authentification (true= authentification réussie, false= authentification échouée).</returns>
        private bool AuthenticateUser(int? domainId, string Login, string userPassword, out User authenticatedUserInfo, out BusinessResult br)
        {
            // This result replaces the caller's br, so on failure exactly one violation,
            // WrongPassword or UserLogOnNotFound, is reported.
            br = new BusinessResult();

            // Login may be plain or "domain.login"; when domainId is null, only users without a
            // domain match the plain form.
            User user = GetUser(Guid.Empty, Login, domainId);

            if (user != null)
            {
                // The user here is a copy, so turning a null stored password into an empty string
                // affects only this comparison.
                if (user.Password is null)
                {
                    user.Password = string.Empty;
                }

                // With the same rule for the supplied password, null and empty are treated alike:
                // with encryption off, a user stored with a null password is accepted with a null
                // or empty one.
                if (userPassword is null)
                {
                    userPassword = string.Empty;
                }

                // With encryption on, PasswordHelper.CheckPassword checks the clear password
                // against the stored encoded value; with it off, the two strings must be equal
                // under ordinal comparison, so case counts.
                if ((this._encryptsPassword && PasswordHelper.CheckPassword(userPassword, user.Password)) || (!this._encryptsPassword && String.Equals(user.Password, userPassword, StringComparison.Ordinal)))
                {
                    authenticatedUserInfo = user;
                    return true;
                }
                else
                {
                    authenticatedUserInfo = null;
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.WrongPassword, BusinessViolationLevel.Error, "Startup.Errors.WrongPassword");
                    return false;
                }
            }
            else
            {
                authenticatedUserInfo = null;
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserLogOnNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserLogOnNotFound");
                return false;
            }
        }

        public override void CreateDomain(DomainDescription domainInfo, out BusinessResult br)
        {
            // On refusal the violation is added to the br set by IsAccessAllowed.
            if (!IsAccessAllowed(AccessLevel.UserDirectoryAdmin, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }

            // Replaces the access-check result so that only validation violations are reported.
            br = new BusinessResult();

            if (string.IsNullOrEmpty(domainInfo.Name))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidDomainName, BusinessViolationLevel.Error, "Startup.Errors.InvalidDomainName");
            }
            else
            {
                // Only the Id is checked for uniqueness, so a domain may be added with a name
                // already in use. The stored object is the caller's own instance, so later changes
                // the caller makes to it show up in the directory.
                if (GetDomain(domainInfo.Id) != null)
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdAlreadyExists, BusinessViolationLevel.Error, "Startup.Errors.DomainIdAlreadyExists");
                }
                else
                {
                    DomainsList.Add(domainInfo);
                }
            }
        }

        public override Guid CreateUser(User userInfo, out BusinessResult br)
        {
            // -1 stands for no domain in the access check, as it does in the other methods here.
            int domainTargetId = -1;

            if (userInfo.Domain != null)
            {
                domainTargetId = userInfo.Domain.Id;
            }

            if (!IsAccessAllowed(AccessLevel.DomainAdmin, domainTargetId, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return Guid.Empty;
            }

            br = new BusinessResult();

            // An empty Id is replaced by a new Guid on the caller's object before any validation,
            // so the object keeps that Id even if creation fails below.
            if (GuidHelper.IsEqual(userInfo.Id, Guid.Empty))
            {
                userInfo.Id = Guid.NewGuid();
            }

            // The login must be non-empty and match the inherited _Login pattern; Regex.IsMatch
            // accepts a match anywhere in the string unless the pattern is anchored.
            if (string.IsNullOrEmpty(userInfo.Login) || !Regex.IsMatch(userInfo.Login, _Login))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidLogOn, BusinessViolationLevel.Error, "Startup.Errors.InvalidLogin");
                return Guid.Empty;
            }

            if (userInfo.Domain != null)
            {
                // The domain must exist; GetDomain replaces br, which is still empty when the
                // domain is found.
                if (GetDomain(userInfo.Domain.Id, out br) != null)
                {
                    // Rejects the new user when any stored user has the same Id or its domain
                    // already has the same login; GetUser's dotted fallback can also find an
                    // existing user for a login such as "sales.jdoe".
                    if (GetUser(userInfo.Id, userInfo.Login, userInfo.Domain.Id) != null)
                    {
                        br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserAlreadyExists, BusinessViolationLevel.Error, "Startup.Errors.UserAlreadyExists");
                        return Guid.Empty;
                    }
                }
                else
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                    return Guid.Empty;
                }
            }
            else
            {
                // A user without a domain is accepted only when it is root; otherwise it is
                // refused as DomainIdNotFound.
                if (!userInfo.IsRoot)
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                    return Guid.Empty;
                }

                // Among users without a domain, both the Id and the login must be unused.
                if (GetUser(userInfo.Id, userInfo.Login, null) != null)
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserAlreadyExists, BusinessViolationLevel.Error, "Startup.Errors.UserAlreadyExists");
                    return Guid.Empty;
                }
            }

            // The caller's object itself is stored, with its password encoded in place, and the
            // returned Id is the one assigned above when none was given.
            userInfo.Password = EncodePassword(userInfo.Password);
            UsersList.Add(userInfo);

            return userInfo.Id;
        }

        public override void DeleteDomain(int domainId, out BusinessResult br)
        {
            if (!IsAccessAllowed(AccessLevel.UserDirectoryAdmin, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }

            br = new BusinessResult();

            // The domain's existence is checked first, so deleting an unknown Id changes nothing.
            DomainDescription domain = GetDomain(domainId);

            if (domain is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                return;
            }

            IEnumerable<User> userColl;
            // Each pass reads the domain's users through GetUsers, takes the first of them and
            // removes the list entries with its Id, until none is left.
            while (true)
            {
                userColl = GetUsers(domainId, out br);

                if (userColl != null && userColl.Any()) //Il y a encore des utilisateurs attachés au domaine qu'il faut supprimer
                {
                    for (int cpt = 0; cpt < UsersList.Count; cpt++)
                    {
                        // GetUsers yields copies, so stored entries are found by Id rather than by
                        // reference.
                        if (GuidHelper.IsEqual(UsersList[cpt].Id, userColl.First().Id))
                        {
                            UsersList.RemoveAt(cpt);
                        }
                    }
                }
                else
                {
                    // Once the domain has no user left, GetUsers returns null with a
                    // DomainIdNotFound violation; br is replaced just below so that this violation
                    // is not reported for a delete that succeeded.
                    break;
                }
            }

            //Suppression de l'association utilisateurs/domaine ok -> on peut supprimer le domaine associé à cette association
            br = new BusinessResult();
            // Removed only after its users, so no stored user is left in this domain.
            DomainsList.Remove(domain);
        }

        public override void DeleteUser(Guid userId, out BusinessResult br)
        {
            // The first check covers the operation in general; once the user's domain is known, a
            // second check below covers that domain.
            if (!IsAccessAllowed(AccessLevel.DomainAdmin, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }

            br = new BusinessResult();

            // Looks the user up by Id, whether or not the user has a domain.
            User user = GetUser(userId, "", null);
            if (user is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserIdNotFound");
                return;
            }

            // -1 stands for a user without a domain.
            int domainId = -1;

            if (user.Domain != null)
            {
                domainId = user.Domain.Id;
            }

            if (!IsAccessAllowed(AccessLevel.DomainAdmin, domainId, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }

            // The user above is a copy, so stored entries are matched by Id.
            for (int cpt = 0; cpt < UsersList.Count; cpt++)
            {
                if (GuidHelper.IsEqual(UsersList[cpt].Id, user.Id))
                {
                    UsersList.RemoveAt(cpt);
                }
            }
        }

        /// <summary>
        /// Obtient la liste de tous les domaines.
        /// </summary>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Une énumération de tous les domaines de la mémoire de noms de domaine et d'utilisateurs.</returns>
        public override IEnumerable<DomainDescription> GetDomains(out BusinessResult br)
        {
            if (!IsAccessAllowed(AccessLevel.UserDirectoryAdmin, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return null;
            }

            br = new BusinessResult();

            // An empty directory still returns the empty list, with a DomainsNotFound violation
            // rather than null.
            if (DomainsList.Count == 0)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainsNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainsNotFound");
            }

            // Returns the stored list itself, so callers see later additions and removals and can
            // change stored domains through it.
            return DomainsList;
        }

        /// <summary>
        /// Obtient le domaine portant l'identifiant spécifié.
        /// </summary>
        /// <param name="domainId">L'identifiant du domaine.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Le domaine portant l'identifiant spécifié ou null si le domaine n'a pas été trouvé.</returns>
        public override DomainDescription GetDomain(int domainId, out BusinessResult br)
        {
            // Needs no access level; the result holds DomainIdNotFound exactly when null is
            // returned. The returned domain is the stored instance, not a copy.
            br = new BusinessResult();

            DomainDescription domainInfo = GetDomain(domainId);
            if (domainInfo is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                return null;
            }

            return domainInfo;
        }

        /// <summary>
        /// Obtient l'utilisateur portant l'identifiant spécifié.
        /// </summary>
        /// <param name="userId">Identifiant de l'utilisateur.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Utilisateur portant l'identifiant spécifié, s'il existe; sinon null.</returns>
        public override User GetUser(Guid userId, out BusinessResult br)
        {
            if (!IsAccessAllowed(AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return null;
            }

            br = new BusinessResult();

            // Id lookup across users with and without a domain; the result is a copy.
            User user = GetUser(userId, "", null);
            if (user is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserIdNotFound");
                return null;
            }

            return user;
        }

        /// <summary>
        /// Obtient la liste des utilisateurs dont les propriétés correspondent aux critères spécifiés dans un utilisateur filtre.
        /// </summary>
        /// <param name="domainId">Identifiant du domaine.</param>
        /// <param name="filterUserInfo">Description de l'utilisateur filtre.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Liste des utilisateurs du domaine dont les propriétés correspondent aux critères spécifiés dans l'utilisateur filtre.</returns>
        public override IEnumerable<User> GetUsers(int domainId, User filterUserInfo, out BusinessResult br)
        {
            if (!IsAccessAllowed(AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return null;
            }

            br = new BusinessResult();

            // The domain must exist, unlike in the two-argument GetUsers, which reports an empty
            // result the same way as an unknown domain.
            if (GetDomain(domainId) is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                return null;
            }

            // On recherche tous les utilisateurs du domaine
            IEnumerable<User> resultBase = from user in UsersList
                                           where user.Domain != null
                                                 &&
                                                 (user.Domain.Id == domainId)
                                           select user;

            // On ne prend que les utilisateurs qui matchent les critères du filtre Login
            IEnumerable<User> filterByLogin;
            // A criterion left null, or an empty Id, lets every user through. A criterion that is
            // set is a case-sensitive regular expression that must match somewhere in the user's
            // value, so "doe" matches "jdoe" unless the pattern is anchored. Users whose value is
            // null are excluded.
            if (filterUserInfo.Login is null)
            {
                filterByLogin = from user in resultBase
                                select user;
            }
            else
            {
                // Each stage wraps the one before it without running it, so nothing is read from
                // UsersList until the caller enumerates the result; an invalid pattern throws
                // ArgumentException only then.
                filterByLogin = from user in resultBase
                                where (user.Login != null)
                                       &&
                                       (Regex.IsMatch(user.Login, filterUserInfo.Login))
                                select user;
            }

            // On ne prend que les utilisateurs qui matchent les critères dans le filtre FirstName
            IEnumerable<User> filterByFirstName;
            if (filterUserInfo.FirstName is null)
            {
                filterByFirstName = from user in filterByLogin
                                    select user;
            }
            else
            {
                filterByFirstName = from user in filterByLogin
                                    where (user.FirstName != null)
                                           &&
                                           (
                                            Regex.IsMatch(user.FirstName.ToString(), filterUserInfo.FirstName)
                                           )
                                    select user;
            }

            // On ne prend que les utilisateurs qui matchent les critères dans le filtre Id
            IEnumerable<User> filterById;
            // The Id filter is exact: a non-empty Id keeps only users with that Id.
            if (GuidHelper.IsEqual(filterUserInfo.Id, Guid.Empty))
            {
                filterById = from user in filterByFirstName
                             select user;
            }
            else
            {
                filterById = from user in filterByFirstName
                             where (GuidHelper.IsEqual(filterUserInfo.Id, user.Id))
                             select user;
            }

            // On ne prend que les utilisateurs qui matchent les critères dans le filtre Email
            IEnumerable<User> filterByEmail;
            if (filterUserInfo.Email is null)
            {
                filterByEmail = from user in filterById
                                where true
                                select user;
            }
            else
            {
                filterByEmail = from user in filterById
                                where (user.Email != null)
                                       &&
                                       (
                                        Regex.IsMatch(user.Email, filterUserInfo.Email)
                                       )
                                select user;
            }

            // On ne prend que les utilisateurs qui matchent les critères dans le filtre LastName
            IEnumerable<User> filterByLastName;
            if (filterUserInfo.LastName is null)
            {
                filterByLastName = from user in filterByEmail
                                   select user;
            }
            else
            {
                filterByLastName = from user in filterByEmail
                                   where (user.LastName != null)
                                          &&
                                          (
                                           Regex.IsMatch(user.LastName, filterUserInfo.LastName)
                                          )
                                   select user;
            }

            // The lazy query makes fresh copies on each enumeration, so enumerating twice yields
            // different objects and reflects UsersList as it is at that time. filterUserInfo must
            // not be null, since its properties are read above.
            return from user in filterByLastName
                   select CloneUser(user);
        }

        /// <summary>
        /// Obtient la liste de tous les utilisateurs appartenant à un domaine.
        /// </summary>
        /// <param name="domainId">L'identifiant du domaine pour lequel obtenir la liste des utilisateurs appartenant au domaine.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Une énumération de tous les utilisateurs appartenant au domaine.</returns>
        public override IEnumerable<User> GetUsers(int domainId, out BusinessResult br)
        {
            if (!IsAccessAllowed(AccessLevel.User, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return null;
            }

            br = new BusinessResult();

            IEnumerable<User> userColl;
            // -1 selects users with no domain together with users whose domain Id is -1; any other
            // value selects that domain's users, whether or not the domain itself is registered.
            if (domainId != -1)
            {
                userColl = from User currentUser in UsersList
                           where (currentUser.Domain != null) && (currentUser.Domain.Id == domainId)
                           select currentUser;
            }
            else
            {
                userColl = from User currentUser in UsersList
                           where (currentUser.Domain == null) || (currentUser.Domain.Id == -1)
                           select currentUser;
            }

            // No matching user, whether the domain exists or not, gives null with
            // DomainIdNotFound; DeleteDomain relies on this null to stop its loop.
            if (!userColl.Any())
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                return null;
            }

            // Copies are made lazily, one per user, each time the result is enumerated.
            IEnumerable<User> cloneUserCol = from User user in userColl
                                             select CloneUser(user);

            return cloneUserCol;
        }

        /// <summary>
        /// Obtient le nombre d'utilisateurs appartenant à un domaine.
        /// </summary>
        /// <param name="domainId">L'identifiant du domaine pour lequel obtenir le nombre d'utilisateurs appartenant au domaine.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Le nombre d'utilisateurs appartenant au domaine spécifié.</returns>
        public override int GetUserCount(int domainId, out BusinessResult br)
        {
            br = new BusinessResult();

            // A refusal returns 0, the same as an empty domain; only br tells the two apart.
            if (!IsAccessAllowed(AccessLevel.User, out br))
            {
                if(br == null)
                {
                    br = new BusinessResult();
                }
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return 0;
            }

            br = new BusinessResult();

            IEnumerable<User> userColl;
            // Same selection as GetUsers(int, out), but an empty selection is a plain 0 with no
            // violation, which is what HasDomainUniqueUser and CreateUserDirectoryAdmin test.
            if (domainId != -1)
            {
                userColl = from User currentUser in UsersList
                           where (currentUser.Domain != null) && (currentUser.Domain.Id == domainId)
                           select currentUser;
            }
            else
            {
                userColl = from User currentUser in UsersList
                           where (currentUser.Domain == null) || (currentUser.Domain.Id == -1)
                           select currentUser;
            }

            return userColl.Count();
        }

        public override void UpdateDomain(DomainDescription domainInfo, out BusinessResult br)
        {
            // The operation is refused only when both checks fail; br then holds the second
            // check's result.
            if (!IsAccessAllowed(AccessLevel.UserDirectoryAdmin, out br) && !IsAccessAllowed(AccessLevel.UserDirectoryAdmin, domainInfo.Id, out br))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }

            br = new BusinessResult();

            // A rename needs an existing domain and a valid new name; the Id itself cannot be
            // changed through this method.
            DomainDescription dbDomainInfo = GetDomain(domainInfo.Id);

            if (dbDomainInfo is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
            }
            else
            {
                // For example, renaming to "North Sales" fails on the space, and a name longer
                // than 90 characters fails too.
                if (string.IsNullOrEmpty(domainInfo.Name) || !Regex.IsMatch(domainInfo.Name, _DomainName_50))
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidDomainName, BusinessViolationLevel.Error, "Startup.Errors.InvalidDomainName");
                }
                else
                {
                    // Renames the stored DomainDescription in place. Users keep the Domain objects
                    // they were stored with, so a user whose Domain is a separate object still
                    // carries the old Name, which GetUser's dotted-login fallback compares
                    // against.
                    DomainDescription user = GetDomain(domainInfo.Id);
                    user.Name = domainInfo.Name;
                }
            }
        }

        public override void UpdateUser(User userInfo, out BusinessResult br)
        {
            // The access check runs only for users with a domain: the editor needs DomainAdmin on
            // that domain or User access to this very user. For a user without a domain the
            // condition is false at once, and br is assigned below.
            if (userInfo.Domain != null && (!IsAccessAllowed(AccessLevel.DomainAdmin, userInfo.Domain.Id, out br) && !IsAccessAllowed(AccessLevel.User, userInfo.Domain.Id, userInfo.Id, out br)))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }

            br = new BusinessResult();

            // dbUser is a copy; it is used for the checks, then replaced below by the stored entry
            // with the same Id.
            User dbUser = GetUser(userInfo.Id, "", null);
            if (dbUser is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserIdNotFound");
                return;
            }

            // Logins over 20 characters are refused here; this check does not use the _Login
            // pattern that CreateUser applies.
            if (String.IsNullOrEmpty(userInfo.Login) || userInfo.Login.Length > 20)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidLogOn, BusinessViolationLevel.Error, "Startup.Errors.InvalidLogin");
                return;
            }

            // Only users in the same domain conflict: another user with the same login there
            // blocks the update, while users without a domain are never compared here.
            IEnumerable<User> currentUserColl = from User currentUser in UsersList
                                                where String.Equals(currentUser.Login, userInfo.Login, StringComparison.Ordinal) && !GuidHelper.IsEqual(currentUser.Id, userInfo.Id) && currentUser.Domain != null && userInfo.Domain != null && currentUser.Domain.Id == userInfo.Domain.Id
                                                select currentUser;

            if (currentUserColl.Any())
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserAlreadyExists, BusinessViolationLevel.Error, "Startup.Errors.UserAlreadyExists");
                return;
            }

            // When userInfo names a domain, br is replaced by the lookup's result; an unknown
            // domain leaves domainInfo null.
            DomainDescription domainInfo = userInfo.Domain != null ? GetDomain(userInfo.Domain.Id, out br) : null;

            // A stored user that is not root must end up in an existing domain; a root user may
            // have no domain.
            if (!dbUser.IsRoot && domainInfo is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                return;
            }

            // A missing domain counts as -1, so a user may not move between domains or gain or
            // lose one. Stored domain 3 with incoming domain 3 passes; stored none with incoming
            // none passes (-1 = -1); stored 3 with incoming none fails.
            if ((dbUser.Domain?.Id ?? -1) != (userInfo.Domain?.Id ?? -1))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserDomainIdChangeNotAllowed, BusinessViolationLevel.Error, "Startup.Errors.UserDomainIdChangeNotAllowed");
                return;
            }

            // Finds the stored entry so the changes below reach UsersList; if several entries
            // share the Id, the last one is edited.
            for (int cpt = 0; cpt < UsersList.Count; cpt++)
            {
                if (GuidHelper.IsEqual(UsersList[cpt].Id, dbUser.Id))
                {
                    dbUser = UsersList[cpt];
                }
            }

            // Password, Id and ClientId are not touched here; passwords change through
            // ChangePassword and ResetPassword.
            dbUser.Email = userInfo.Email;
            dbUser.FirstName = userInfo.FirstName;
            dbUser.IsRoot = userInfo.IsRoot;
            dbUser.IsApplicationAdmin = userInfo.IsApplicationAdmin;
            dbUser.LastName = userInfo.LastName;
            dbUser.Login = userInfo.Login;
            // Reached only when the stored user had no domain and the incoming Domain has Id -1,
            // which the check above treats as equal; the new object keeps the Id a new
            // DomainDescription starts with.
            if(dbUser.Domain == null && userInfo.Domain != null)
            {
                dbUser.Domain = new DomainDescription();
            }
            // Only the Name on the user's own Domain object is updated; the registered domain with
            // that Id is not renamed.
            if (userInfo.Domain != null)
                dbUser.Domain.Name = userInfo.Domain.Name;
        }

        public override void ChangePassword(Guid userId, string oldPassword, string newPassword, out BusinessResult br)
        {
            br = new BusinessResult();

            // Lookup by Id; the user found is a copy whose Password holds the stored, possibly
            // encoded, value. When it is null, the violation is added and neither branch below
            // runs.
            User user = GetUser(userId, "", null);
            if (user is null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserIdNotFound");
            }
            else if (!IsAccessAllowed(AccessLevel.User, user.Domain != null ? user.Domain.Id : -1, user.Id, out br))
            {
                // Reached when User access to this user, in its domain or -1 when it has none, is
                // refused; br already holds the check's result.
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UnallowedOperation, BusinessViolationLevel.Error, "Startup.Errors.UnallowedOperation");
                return;
            }
            else
                ChangeUserPassword(oldPassword, newPassword, user, br);
        }

        /// <summary>
        /// Adds violations to the br it is given instead of creating one.
        /// </summary>
        private void ChangeUserPassword(string oldPassword, string newPassword, User dbUserInfo, BusinessResult br)
        {
            // A null or empty new password is refused before the old one is checked.
            if (string.IsNullOrEmpty(newPassword))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, BusinessViolationLevel.Error, "Startup.Errors.InvalidPassword");
                return;
            }

            if (dbUserInfo != null)
            {
                // The old password is checked the same way AuthenticateUser checks a login, except
                // that a null old password is not turned into an empty string first.
                if ((EncryptsPassword && PasswordHelper.CheckPassword(oldPassword, dbUserInfo.Password)) || (!this.EncryptsPassword && String.Equals(dbUserInfo.Password, oldPassword, StringComparison.Ordinal)))
                {
                    // The copy cannot be written back, so each stored entry with the user's Id
                    // receives the newly encoded password.
                    for (int cpt = 0; cpt < UsersList.Count; cpt++)
                    {
                        if (GuidHelper.IsEqual(UsersList[cpt].Id, dbUserInfo.Id))
                        {
                            UsersList[cpt].Password = EncodePassword(newPassword);
                        }
                    }
                }
                else
                {
                    br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.WrongOldPassword, BusinessViolationLevel.Error, "Startup.Errors.WrongOldPassword");
                    return;
                }
            }
        }

        public override void ResetPassword(Guid userId, string newPassword, out BusinessResult br)
        {
            br = new BusinessResult();

            // Same new-password rule as ChangeUserPassword, but no old password is asked for.
            if (string.IsNullOrEmpty(newPassword))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, BusinessViolationLevel.Error, "Startup.Errors.InvalidPassword");
                return;
            }

            // Looked up by Id among all users; the stored entries with that Id are then updated,
            // because the lookup returns a copy.
            User user = GetUser(userId, "", null);
            if (user != null)
            {
                for (int cpt = 0; cpt < UsersList.Count; cpt++)
                {
                    if (GuidHelper.IsEqual(UsersList[cpt].Id, user.Id))
                    {
                        UsersList[cpt].Password = EncodePassword(newPassword);
                    }
                }
            }
            else
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserIdNotFound");
                return;
            }
        }

        public override void ResetPassword(int domainId, string userLogin, string newPassword, out BusinessResult br)
        {
            br = new BusinessResult();

            if (string.IsNullOrEmpty(newPassword))
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, BusinessViolationLevel.Error, "Startup.Errors.InvalidPassword");
                return;
            }

            // This GetUser overload, taking a domain Id, a login and a result, replaces br; when
            // it yields no user, UserIdNotFound is added to the br it returned.
            User user = GetUser(domainId, userLogin, out br);
            if (user != null)
            {
                for (int cpt = 0; cpt < UsersList.Count; cpt++)
                {
                    if (GuidHelper.IsEqual(UsersList[cpt].Id, user.Id))
                    {
                        UsersList[cpt].Password = EncodePassword(newPassword);
                    }
                }
            }
            else
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.UserIdNotFound");
                return;
            }
        }

        public override bool HasDomainUniqueUser(int domainId, out User uniqueUser, out BusinessResult br)
        {
            br = new BusinessResult();

            // An unknown domain gives false with DomainIdNotFound, which tells it apart from a
            // known domain with zero or several users, where false comes with no violation.
            if (GetDomain(domainId) == null)
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.DomainIdNotFound, BusinessViolationLevel.Error, "Startup.Errors.DomainIdNotFound");
                uniqueUser = null;
                return false;
            }

            // br is replaced by the count's result and, when there is exactly one user, by that of
            // GetUsers.
            int userCount = GetUserCount(domainId, out br);

            if (userCount == 1)
            {
                // GetUsers returns lazy copies; the list materializes them, and its single element
                // is the copy returned.
                List<User> uniqueUserColl = new List<User>(GetUsers(domainId, out br));
                uniqueUser = uniqueUserColl.First<User>();
                return true;
            }

            uniqueUser = null;
            return false;
        }

        public override bool AreDomainsSupported
        {
            // This directory reports that it supports domains; users are created inside them.
            get { return true; }
        }

        public override void CreateUserDirectoryAdmin(User userDirectoryAdmin, out BusinessResult br)
        {
            // The administrator is created only while no domainless user exists, that is, no user
            // with no domain or with a domain Id of -1. On an empty directory the count is 0,
            // CreateUser runs and its br is returned; a second call finds the first administrator
            // and gets UserAlreadyExists. CreateUser still requires a user without a domain to be
            // root.
            if (GetUserCount(-1, out br) == 0)
            {
                CreateUser(userDirectoryAdmin, out br);
            }
            else
            {
                br.Violations.Add(FrameworkBusinessErrorKinds.DomainRef.UserAlreadyExists, BusinessViolationLevel.Error, "Startup.Errors.UserAlreadyExists");
                return;
            }
        }

        #endregion IUserDirectory Members

        #region Autorisations

        /// <summary>
        /// Vérifie le niveau d'accès de l'opérateur qui SIGNE l'appel.
        /// </summary>
        /// <param name="neededAccessLevel">Type d'accès.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Boolean indiquant le droit d'accès.</returns>
        public bool IsAccessAllowed(AccessLevel neededAccessLevel, out BusinessResult br)
        {
            // Forwards with -1 for no domain and Guid.Empty for no user.
            return IsAccessAllowed(neededAccessLevel, -1, Guid.Empty, out br);
        }

        /// <summary>
        /// Vérifie le niveau d'accès de l'opérateur qui SIGNE l'appel.
        /// </summary>
        /// <param name="neededAccessLevel">Type d'accès.</param>
        /// <param name="targetDomainId">DomainId sur lequel porte l'action.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Boolean indiquant le droit d'accès.</returns>
        public bool IsAccessAllowed(AccessLevel neededAccessLevel, int targetDomainId, out BusinessResult br)
        {
            // Forwards with Guid.Empty as the target user.
            return IsAccessAllowed(neededAccessLevel, targetDomainId, Guid.Empty, out br);
        }

        /// <summary>
        /// Vérifie le niveau d'accès de l'opérateur qui SIGNE l'appel.
        /// </summary>
        /// <param name="neededAccessLevel">Type d'accès.</param>
        /// <param name="targetDomainId">DomainId sur lequel porte l'action.</param>
        /// <param name="targetUserId">UserId sur lequel porte l'action.</param>
        /// <param name="br">Résultat de l'opération.</param>
        /// <returns>Boolean indiquant le droit d'accès.</returns>
        public bool IsAccessAllowed(AccessLevel neededAccessLevel, int targetDomainId, Guid targetUserId, out BusinessResult br)
        {
            // Assigns an empty result and returns true for every argument, so the refusal branches
            // in the methods above are not taken while this is the overload they call.
            br = new BusinessResult();
            return true;
        }
        #endregion

    }
}
