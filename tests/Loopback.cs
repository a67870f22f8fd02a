using System.Net;
using System.Net.Sockets;

namespace Backend.Tests
{
    /// <summary>Ports for the servers that the tests start on loopback.</summary>
    internal static class Loopback
    {
        /// <summary>A loopback port that is free at the time of the call.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
