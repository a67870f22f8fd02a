namespace Lanlavik.ServiceModel.Security
{
    /// <summary>The access and refresh tokens of one tenant.</summary>
    public class Tokens
    {
        public Tokens(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        public string AccessToken { get; }

        public string RefreshToken { get; }
    }
}
