/*
 * Holds the communication protocol chosen for a context and maps a URI scheme string onto a
 * Protocol value.
 */
using System;
using Lanlavik;

namespace Lanlavik.ServiceModel.Description
{
    /// <summary>
    /// This class contains the context configuration regarding communication.
    /// </summary>
    public class Communication
    {
        public Protocol Protocol { get; set; }

        /// <summary>
        /// Matching is exact and case-sensitive, so "HTTP" is not accepted; http and https both map
        /// to Protocol.Http.
        /// </summary>
        internal static Protocol SchemeToProtocol(string scheme)
        {
			switch (scheme)
            {
                case "net.pipe":
                    return Protocol.NetNamedPipe;
                case "net.tcp":
                    return Protocol.NetTcp;
                case "http":
                case "https":
                    return Protocol.Http;
                // Any other scheme, including null or empty, throws ArgumentException.
                default:
                    throw new ArgumentException("Unknow Scheme");
            }
        }
    }
}
