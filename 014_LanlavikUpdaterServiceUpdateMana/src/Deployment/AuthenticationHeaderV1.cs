using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// Header sent first on every call to the central update server.
    /// </summary>
    [DataContract]
    public class AuthenticationHeaderV1
    {
    }

    public static class AuthenticationHeaderFactoryV1
    {
        /// <summary>
        /// Header of the updater service's own calls.
        /// </summary>
        public static AuthenticationHeaderV1 GenerateUpdaterHeader()
        {
            return new AuthenticationHeaderV1();
        }
    }
}
