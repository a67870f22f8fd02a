/*
 * Declares three plain string holders for startup sign-in data: one carrying an Azure AD token,
 * one a login and password, and one a login with a timestamp and key. Each also carries a client
 * id, a domain id and a data set label, all held as strings.
 */
namespace Lanlavik.Progiciel.Startup
{
    public class AzureADTokenAuthDataset
    {
        public string AzureADToken { get; set; }
        public string DomainId { get; set; }
        public string ClientId { get; set; }
        public string DataSetLabel { get; set; }
    }

    public class Credentials
    {
        public string ClientId { get; set; }
        public string DomainId { get; set; }
        public string DataSetLabel { get; set; }
        public string UserLogin { get; set; }
        public string UserPassword { get; set; }
    }

    public class ExternalCredentials
    {
        public string ClientId { get; set; }
        public string DomainId { get; set; }
        public string DataSetLabel { get; set; }
        public string Timestamp { get; set; }
        public string UserLogin { get; set; }
        public string Key { get; set; }
    }
}
