using System;
using Lanlavik.ServiceModel.WebApi;

namespace Lanlavik.ServiceModel.Activation
{
    /// <summary>Mounts the Web API servers of the application in the services host's process.</summary>
    internal static class WebHostManagerHelper
    {
        private static IDisposable _webServers;

        internal static void MountWebServerLocally()
        {
            if (_webServers == null)
            {
                _webServers = WebHostManager.Start();
            }
        }
    }
}
