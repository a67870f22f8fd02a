/*
 * Backs up the process-wide default web proxy, replaces it with a WebProxy that has no address,
 * and puts the backup back later. It also tests whether the default proxy routes an address to a
 * loopback host.
 */
namespace Lanlavik.ServiceModel
{
    using System;
    using System.Net;

    internal class WebProxyHelper
    {
        private readonly object _defaultWebProxyBackupLock = new object();

        private IWebProxy _defaultWebProxyBackup;

        internal static bool HasLoopbackWebProxy(Uri to)
        {
            var defaultWebProxy = WebRequest.DefaultWebProxy;
            Uri retval = defaultWebProxy.GetProxy(to);
            return retval != null && retval.IsLoopback;
        }

        internal static readonly Lazy<WebProxyHelper> Instance = new Lazy<WebProxyHelper>(() => new WebProxyHelper());

        internal void RemoveDefaultWebProxy()
        {
            lock (_defaultWebProxyBackupLock)
            {
                // Only the first removal takes a backup, so repeated calls keep the original
                // proxy; RestoreDefaultWebProxy clears the backup, which allows another removal.
                if (_defaultWebProxyBackup == null)
                {
                    _defaultWebProxyBackup = WebRequest.DefaultWebProxy;
                    WebRequest.DefaultWebProxy = new WebProxy();
                }
            }
        }

        internal void RestoreDefaultWebProxy()
        {
            lock (_defaultWebProxyBackupLock)
            {
                if (_defaultWebProxyBackup != null)
                {
                    WebRequest.DefaultWebProxy = _defaultWebProxyBackup;
                    _defaultWebProxyBackup = null;
                }
            }
        }
    }
}
