namespace Lanlavik.MicrosoftAzure
{
    /// <summary>
    /// Stand-in for the sign-in through Microsoft Azure (a remote sign-in service, not rebuilt here): it only keeps
    /// the client id of the application.
    /// </summary>
    public static class AzureAuthenticationHelper
    {
        public static string ClientId { get; private set; }

        public static void Initialize(string clientId)
        {
            ClientId = clientId;
        }
    }
}
