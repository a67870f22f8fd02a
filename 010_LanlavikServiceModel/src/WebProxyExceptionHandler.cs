/*
 * Recovers from two proxy failures by changing process-wide WebRequest settings. A connection
 * failure through a default proxy that points at loopback removes that proxy via WebProxyHelper. A
 * 407 response switches the default proxy to the process's default credentials. The original
 * credentials are saved once, and RestoreDefaultCredentialsSetting puts them back.
 */
namespace Lanlavik.ServiceModel
{
    using System;
    using System.Net;
    using System.ServiceModel;

    internal static class WebProxyExceptionHandler
    {
        private static ICredentials _originalDefaultCredentials;
        private static bool _originalDefaultCredentialsSaved = false;
        private static readonly object _innerLock = new object();

        internal static bool TryHandleBadWebProxy(Exception ex, Uri address)
        {
            // Both conditions are needed: the exception shape alone does not prove a proxy
            // problem, so the default proxy for this address must also resolve to a loopback URI.
            if (CouldBeBadWebProxy(ex) && WebProxyHelper.HasLoopbackWebProxy(address))
            {
                HandleBadDefaultWebProxy();
                return true;
            }
            return false;
        }

        private static bool CouldBeBadWebProxy(Exception ex)
        {
            // Matches EndpointNotFoundException -> WebException -> SocketException at any depth;
            // types are compared exactly, so subclasses of WebException or SocketException do not
            // count.
            return ex is EndpointNotFoundException
                && HasInnerException(ex, typeof(WebException))
                && HasInnerException(ex, typeof(System.Net.Sockets.SocketException));
        }

        private static void HandleBadDefaultWebProxy()
        {
            var whr = WebProxyHelper.Instance.Value;
            whr.RemoveDefaultWebProxy();
        }

        private static bool HasInnerException(Exception ex, Type exType)
        {
            Exception exFound;
            return HasInnerException(ex, exType, out exFound);
        }

        /// <summary>
        /// Recursive walk down InnerException that never tests ex itself; returns the first inner
        /// exception whose exact type equals exType, or false with null at the end of the chain.
        /// </summary>
        private static bool HasInnerException(Exception ex, Type exType, out Exception exFound)
        {
            if (ex != null && ex.InnerException != null)
            {
                if (ex.InnerException.GetType() == exType)
                {
                    exFound = ex.InnerException;
                    return true;
                }
                else
                {
                    return HasInnerException(ex.InnerException, exType, out exFound);
                }
            }
            else
            {
                exFound = null;
                return false;
            }
        }

        internal static bool TryHandleProxyAuthenticationRequiredError(Exception ex)
        {
            // Only the first authentication error switches credentials and reports handled;
            // later errors are not handled here.
            if (!_originalDefaultCredentialsSaved && IsAuthenticationRequiredError(ex))
            {
                EnableUseDefaultCredentials();

                return true;
            }

            return false;
        }

        private static void EnableUseDefaultCredentials()
        {
            lock (_innerLock)
            {
                // Only the first switch saves the original credentials, so a repeat call cannot
                // overwrite the backup with the default credentials already set.
                if (!_originalDefaultCredentialsSaved)
                {
                    _originalDefaultCredentials = WebRequest.DefaultWebProxy.Credentials;
                    _originalDefaultCredentialsSaved = true;
                }

                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
            }
        }

        private static bool IsAuthenticationRequiredError(Exception ex)
        {
            WebException webEx;
            // Uses ex itself when it is a WebException, otherwise the first WebException in its
            // inner chain; the error counts only when that WebException's response is HTTP 407
            // ProxyAuthenticationRequired.
            if (ex is WebException)
            {
                webEx = (WebException)ex;
            }
            else
            {
                Exception foundEx;
                if (HasInnerException(ex, typeof(WebException), out foundEx))
                {
                    webEx = (WebException)foundEx;
                }
                else
                {
                    return false;
                }
            }

            if (webEx != null && webEx.Response != null && webEx.Response is HttpWebResponse
                && ((HttpWebResponse)webEx.Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
                return true;
            }

            return false;
        }

        internal static void RestoreDefaultCredentialsSetting()
        {
            lock (_innerLock)
            {
                // Restoring leaves the saved flag set, so
                // TryHandleProxyAuthenticationRequiredError keeps returning false for later 407
                // errors.
                if (_originalDefaultCredentialsSaved)
                {
                    WebRequest.DefaultWebProxy.Credentials = _originalDefaultCredentials;
                }
            }
        }
    }
}
