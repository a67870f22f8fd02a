/*
 * Keeps an in-memory user directory and persists it to two XML files, Users.xml and Domains.xml,
 * in the services parameters directory. The constructor can load both files through
 * DataContractSerializer, registering each domain and then each user with the base class. Every
 * overridden mutating operation first runs the base implementation and then rewrites both files in
 * full, so after each change the files hold the current in-memory lists.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Authentication
{
    [DataContract]
    public class XmlUserDirectory : MemoryUserDirectory
    {
        #region members

        /// <summary>
        /// Both paths are fixed when the instance is created, from the setup parameters read at
        /// that moment.
        /// </summary>
        private readonly string _XMLUsersFilePath = Lanlavik.Configuration.SetupParameters.Default.Service.ServicesParamsDirectoryPath + "\\Users.xml";
        private readonly string _XMLDomainsFilePath = Lanlavik.Configuration.SetupParameters.Default.Service.ServicesParamsDirectoryPath + "\\Domains.xml";

        #endregion

        #region constructor
        /// <summary>
        /// Passing false gives an empty directory; a later mutating call would then overwrite both
        /// files with that empty state.
        /// </summary>
        public XmlUserDirectory(bool loadUserDirectory)
        {
            if (loadUserDirectory)
            {
                Load();
            }
        }
        #endregion

        #region load/save

        /// <summary>
        /// Domains are read and registered before users. A missing file is skipped, but XML that
        /// does not deserialize to the expected list makes ReadObject throw out of Load.
        /// </summary>
        protected void Load()
        {
            // An empty Domains.xml registers no domains; Users.xml is still read.
            if (File.Exists(_XMLDomainsFilePath) && new FileInfo(_XMLDomainsFilePath).Length != 0)
            {
                using (FileStream fs = new FileStream(_XMLDomainsFilePath, FileMode.Open, FileAccess.Read))
                {
                    DataContractSerializer blDomainSerializer = new DataContractSerializer(typeof(List<DomainDescription>));
                    foreach (Lanlavik.Progiciel.Data.Domain.DomainDescription value in (List<DomainDescription>)blDomainSerializer.ReadObject(fs))
                    {
                        RegisterDomain(value);
                    }
                }
            }

            if (File.Exists(_XMLUsersFilePath))
            {
                using (FileStream fs = new FileStream(_XMLUsersFilePath, FileMode.Open, FileAccess.Read))
                {
                    // An empty Users.xml ends the load here; because users are the last step, only
                    // user registration is skipped.
                    if (fs.Length == 0)
                    {
                        return;
                    }

                    DataContractSerializer blUserSerializer = new DataContractSerializer(typeof(List<User>));
                    foreach (Lanlavik.Progiciel.Data.Domain.User value in (List<User>)blUserSerializer.ReadObject(fs))
                    {
                        RegisterUser(value);
                    }
                }
            }
        }

        /// <summary>
        /// FileMode.Create creates or truncates each file, so every save replaces the previous
        /// contents instead of appending. Users are written first, then domains.
        /// </summary>
        private void Save()
        {
            using (FileStream fs = new FileStream(_XMLUsersFilePath, FileMode.Create, FileAccess.Write))
            {
                DataContractSerializer blUserSerializer = new DataContractSerializer(typeof(List<User>));
                blUserSerializer.WriteObject(fs, UsersList);
            }

            using (FileStream fs = new FileStream(_XMLDomainsFilePath, FileMode.Create, FileAccess.Write))
            {
                DataContractSerializer blDomainSerializer = new DataContractSerializer(typeof(List<DomainDescription>));
                blDomainSerializer.WriteObject(fs, DomainsList);
            }
        }

        #endregion

        //Les méthodes qui modifie les données du UserDirectory doivent appeller Save()
        #region USER MANAGEMENT
        public override void CreateDomain(DomainDescription domainInfo, out BusinessResult br)
        {
            // Save runs whatever BusinessResult the base call produced, writing the current
            // in-memory lists either way.
            base.CreateDomain(domainInfo, out br);
            Save();
        }

        public override Guid CreateUser(User userInfo, out BusinessResult br)
        {
            // The base result is held in a local so that Save can run before the new user
            // identifier is returned.
            var result = base.CreateUser(userInfo, out br);
            Save();
            return result;
        }

        public override void CreateUserDirectoryAdmin(User userDirectoryAdmin, out BusinessResult br)
        {
            base.CreateUserDirectoryAdmin(userDirectoryAdmin, out br);
            Save();
        }

        public override void DeleteDomain(int domainId, out BusinessResult br)
        {
            base.DeleteDomain(domainId, out br);
            Save();
        }

        public override void DeleteUser(Guid userId, out BusinessResult br)
        {
            base.DeleteUser(userId, out br);
            Save();
        }

        public override void UpdateDomain(DomainDescription domainInfo, out BusinessResult br)
        {
            base.UpdateDomain(domainInfo, out br);
            Save();
        }

        public override void UpdateUser(User userInfo, out BusinessResult br)
        {
            base.UpdateUser(userInfo, out br);
            Save();
        }

        public override void ChangePassword(Guid userId, string oldPassword, string newPassword, out BusinessResult br)
        {
            base.ChangePassword(userId, oldPassword, newPassword, out br);
            Save();
        }

        public override void ResetPassword(Guid userId, string newPassword, out BusinessResult br)
        {
            base.ResetPassword(userId, newPassword, out br);
            Save();
        }
        #endregion
    }
}
