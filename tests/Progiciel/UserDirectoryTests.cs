/*
 * Two tests on user directories. The first points ServicesParamsDirectoryPath at a new folder and
 * creates a domain and a user through one XmlUserDirectory. It reads them back through new
 * instances, then checks secret encryption and the password rules. The second uses a
 * MemoryUserDirectory subclass whose current user the test sets, to create and update a root
 * administrator without a domain and to check its access.
 */
using System;
using System.IO;
using Lanlavik;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Progiciel.Authentication;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.Data.Domain;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>User directories (memory and XML files), tokens and password rules.</summary>
    [Collection("Progiciel shared settings")]
    public class UserDirectoryTests
    {
        [Fact]
        public void XmlDirectoryKeepsUsersInItsFilesAndAuthenticatesThem()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ip-users-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.xml");
            File.WriteAllText(setup, "<Setup><Service><add key=\"ServicesParamsDirectoryPath\" value=\"" + folder + "\" /></Service></Setup>");
            SetupParameters previous = SetupParameters.Default;
            SetupParameters.Default = SetupParameters.Load(setup);

            BusinessResult br;
            var domain = new DomainDescription { Id = 7, Name = "Cabinet" };
            // EncryptsPassword is set on both this directory and the reloaded one, so the stored
            // password and the one given at login are handled the same way.
            var directory = new XmlUserDirectory(false) { EncryptsPassword = true };
            directory.CreateDomain(domain, out br);
            Assert.True(br.IsSuccess);
            Guid aliceId = directory.CreateUser(new User { Login = "alice", Password = "Secret-42", Domain = domain }, out br);
            Assert.True(br.IsSuccess);

            // A second instance over the same folder; authentication succeeding here shows the
            // user was read from the files.
            var reloaded = new XmlUserDirectory(true) { EncryptsPassword = true };
            User alice = reloaded.AuthenticateUser(new AuthenticationInfo { DomainId = 7, UserLogin = "alice", UserPass = "Secret-42" }, out br);
            Assert.Equal("alice", alice.Login);
            // The same password with only a change of case is refused: a null user and a failing
            // result.
            Assert.Null(reloaded.AuthenticateUser(new AuthenticationInfo { DomainId = 7, UserLogin = "alice", UserPass = "secret-42" }, out br));
            Assert.False(br.IsSuccess);

            // An empty Domains.xml does not stop the users from being read.
            File.WriteAllText(Path.Combine(folder, "Domains.xml"), string.Empty);
            // With Domains.xml emptied, the user is still found by its id.
            Assert.Equal("alice", new XmlUserDirectory(true).GetUser(aliceId, out br).Login);

            // A secret of a data set (login and password) is read back with the key derived from its domain and radical.
            string secret = AuthenticationHelper.CryptSecret("sa;Secret-42", 7, RadicalApplication.IW);
            // Encrypting and decrypting with the same domain, 7, and the same radical gives back
            // the original text.
            Assert.Equal("sa;Secret-42", AuthenticationHelper.DecryptSecret(secret, 7, RadicalApplication.IW));

            Assert.False(PasswordRulesHelper.CheckPasswordValue("abc").IsSuccess);
            // A generated password must pass the same rules that refuse "abc".
            Assert.True(PasswordRulesHelper.CheckPasswordValue(PasswordRulesHelper.GeneratePasswordValue()).IsSuccess);

            SetupParameters.Default = previous;
        }

        /// <summary>A directory signed by its administrator: a root user whose domain is null.</summary>
        private sealed class SignedDirectory : MemoryUserDirectory
        {
            /// <summary>
            /// The user that GetCurrentUser returns; it stays null until the test sets it after the
            /// admin exists.
            /// </summary>
            internal User Signer;

            protected override User GetCurrentUser(out BusinessResult br)
            {
                br = new BusinessResult();
                return Signer;
            }
        }

        [Fact]
        public void DirectoryAdminWithoutDomainIsUpdatedAndAnswersAccessChecks()
        {
            BusinessResult br;
            var directory = new SignedDirectory();
            var admin = new User { Login = "admin", Password = "Secret-42", IsRoot = true };
            directory.CreateUserDirectoryAdmin(admin, out br);
            Assert.True(br.IsSuccess, br.GetAllViolationMessages());

            // The update carries the created admin's Id but no password, and it still succeeds.
            directory.UpdateUser(new User { Id = admin.Id, Login = "admin", Email = "admin@cabinet.example", IsRoot = true }, out br);
            Assert.True(br.IsSuccess, br.GetAllViolationMessages());
            Assert.Equal("admin@cabinet.example", directory.GetUser(admin.Id, out br).Email);

            directory.Signer = admin;
            UserDirectoryBase signed = directory;
            // Signed by the root admin, the directory grants user directory admin access but
            // refuses domain admin access for domain 7.
            Assert.True(signed.IsAccessAllowed(AccessLevel.UserDirectoryAdmin, out br));
            Assert.False(signed.IsAccessAllowed(AccessLevel.DomainAdmin, 7, out br));
        }
    }
}
