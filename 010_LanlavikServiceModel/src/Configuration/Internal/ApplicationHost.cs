using System;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using Lanlavik.Diagnostics;
using Lanlavik.Runtime;
using Lanlavik.ServiceModel.Activation;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Description;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    /// <summary>
    /// Cette classe est un POCO utilisé par le Dependency Injector pour résoudre les dépendances
    /// des Endpoints "de contrat" (expormtés à l'application cliente). Ne doit pas être utilisé en
    /// direct par le code de l'application
    /// </summary>

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ApplicationHost : IDisposable, IApplicationHost
    {
        /// <summary>
        /// Par défaut, la classe ApplicationHost va réessayer six fois d'activer le ServiceManager.
        /// </summary>
        private readonly int _maxRetryActivateManager = 6;
        /// <summary>
        /// Counts consecutive retries during one OpenService call. It is reset when the call
        /// ends, whether it succeeds or fails.
        /// </summary>
        private int _nbTryActivateManager = 0;
        private readonly string _serviceManagerEndPointName;
        private readonly string _wcfConfigFilePath;
        private readonly ServiceProvider _serviceProvider;
        private ChannelFactory<IServiceManager> _serviceManagerChannelFactory;
        private IServiceManager _serviceManager;
        private bool _hasChangedWebProxy = false;
        private bool _hasChangedCredentials = false;

        /// <summary>
        /// If the RecycleChannelFactory feature is enabled, we will always reuse the endpoint we created at startup, assuming that this endpoint will never change
        /// Once this endpoint is faulted, we recreate a new channel, a new endpoint, and a new channel factory.
        /// This makes calling CreateChannel much faster 
        /// </summary>
        internal static bool RecycleChannelFactory_FeatureFlag = false;

        internal ApplicationHost(string serviceManagerEndPointName, string wcfConfigFilePath, ServiceProvider serviceProvider)
		{
            this._serviceManagerEndPointName = serviceManagerEndPointName;
            this._wcfConfigFilePath = wcfConfigFilePath;
            this._serviceProvider = serviceProvider;
		}

        /// <summary>
        /// Always throws. The message is chosen from the address scheme: HTTP, NetTCP, and anything
        /// else falls back to the named-pipe message.
        /// </summary>
        private static void ThrowEndPointException(EndpointNotFoundException e, string address)
        {
            Trace.Write(e); // use default trace level to make sure this gets logged
            Trace.Write(FrameworkResources.Instance.GetString("Errors.EndpointNotFoundException", address));
            string scheme = StringHelper.ExtractWord(1, address, ":");
            Protocol protocol = Communication.SchemeToProtocol(scheme);
            switch (protocol)
            {
                case Protocol.Http:
                    throw new EndpointNotFoundException(FrameworkResources.Instance.GetString("Errors.HttpEndPointError"), e);
                case Protocol.NetTcp:
                    throw new EndpointNotFoundException(FrameworkResources.Instance.GetString("Errors.NetTcpEndPointError"), e);
                default:
                    throw new EndpointNotFoundException(FrameworkResources.Instance.GetString("Errors.NetPipeEndPointError"), e);
            }
        }

		/// <summary>
		/// Appelle le ServiceManagerRemote pour démarrer le service
		/// </summary>
		protected internal void OpenService(string address)
		{
            // Opens the service, recreating the manager channel and calling itself recursively
            // while OnServiceManagerCallExcetion allows another retry.
            if (_serviceManager == null)
                CreateManager();
            
            try
            {
                _serviceManager.OpenService(address);
            }
            catch (Exception ex)
            {
                try
                {
                    // Tracing must not hide the original exception, so any failure while tracing
                    // is swallowed.
                    Trace.Write(ex, String.Format(CultureInfo.InvariantCulture, "ApplicationHost.ActivateService. Retry {0}", _nbTryActivateManager), TraceLevel.Warning);
                }
                catch (Exception)
                {
                    // should not break in case of error
                }

                // Reads _serviceManagerChannelFactory before ClearManager, because ClearManager
                // may set it to null.
                if (OnServiceManagerCallExcetion(ex, _serviceManagerChannelFactory.Endpoint.Address.Uri, _nbTryActivateManager))
				{
                    // The counter must go up before the recursive call, so that retry 1 restores
                    // the proxy settings and the loop stops at _maxRetryActivateManager.
                    _nbTryActivateManager++;
					try
					{
                        ClearManager();
						OpenService(address);
					}
					catch (Exception ex1)
					{
						Trace.Write(ex, String.Format(CultureInfo.InvariantCulture, "ApplicationHost.ActivateService: Exception before retry {0}.", _nbTryActivateManager));
						Trace.Write(ex1, String.Format(CultureInfo.InvariantCulture, "ApplicationHost.ActivateService: Exception on retry {0}.", _nbTryActivateManager));
						_nbTryActivateManager = 0;
						throw;
					}
				}
				else
				{
                    _nbTryActivateManager = 0;
                    if (ex is EndpointNotFoundException)
                    {
                        ClearManager();
                        ThrowEndPointException(ex as EndpointNotFoundException, address);
                    }
                    else
                        throw;
				}
			}
            // Also reached after a successful retry, because the inner recursive call returns
            // normally.
            _nbTryActivateManager = 0;
        }

        /// <summary>
        /// On the first failure, this may fix the proxy address or the proxy credentials and ask
        /// for a retry. On the second failure, it restores any setting changed on the first. In
        /// debug mode, an endpoint that is not found waits 5 s and retries, up to 6 times.
        /// </summary>
        private bool OnServiceManagerCallExcetion(Exception ex, Uri address, int retryCount)
        {
            bool retryCreateManager = false;
            if (retryCount == 0)
            {
                // Proxy bad config
                if (WebProxyExceptionHandler.TryHandleBadWebProxy(ex, address))
                {
                    _hasChangedWebProxy = true;
                    retryCreateManager = true;
                }
                else
                {
                    if (WebProxyExceptionHandler.TryHandleProxyAuthenticationRequiredError(ex))
                    {
                        _hasChangedCredentials = true;
                        retryCreateManager = true;
                    }
                }
            }
            else if (retryCount == 1)
            {
                if (_hasChangedWebProxy)
                {
                    WebProxyHelper.Instance.Value.RestoreDefaultWebProxy();
                }

                if (_hasChangedCredentials)
                {
                    WebProxyExceptionHandler.RestoreDefaultCredentialsSetting();
                }

            }

            // Endpoint ws not open
            if (WaitBeforeRetry(ex, retryCount))
            {
                Thread.Sleep(5 * 1000);
                retryCreateManager = true;
            }

            return retryCreateManager;
        }

        private bool WaitBeforeRetry(Exception ex, int retryCount)
        {
            return StandardServiceParametersBase.StandardParameters.IsDebugMode && ex is EndpointNotFoundException && retryCount < _maxRetryActivateManager;
        }

		private void CreateManager()
		{
            // With recycling enabled, the existing factory is reused. If it has never been
            // created, it is created first.
            if (!RecycleChannelFactory_FeatureFlag || _serviceManagerChannelFactory == null)
            {
                _serviceManagerChannelFactory = new CustomChannelFactory<IServiceManager>(_serviceManagerEndPointName, _wcfConfigFilePath, _serviceProvider);
            }
            _serviceManager = _serviceManagerChannelFactory.CreateChannel();
		}

		internal void CloseManager()
		{
			// A faulted channel cannot be closed gracefully, so it is aborted instead.
			if (_serviceManager is ICommunicationObject)
			{
                if ((_serviceManager as ICommunicationObject).State != CommunicationState.Faulted)
				{
                    (_serviceManager as ICommunicationObject).Close();
                }
                else
                {
                    (_serviceManager as ICommunicationObject).Abort();
                }
            }

            // The factory is closed only when recycling is enabled. Otherwise it is simply dropped
            // by ClearManager.
            if (RecycleChannelFactory_FeatureFlag)
            {
                ICommunicationObject cf = _serviceManagerChannelFactory;
                if (cf != null)
                {
                    if (cf.State != CommunicationState.Faulted)
                    {
                        cf.Close();
                    }
                    else
                    {
                        cf.Abort();
                    }
                }
            }

            ClearManager();
        }

        private void ClearManager()
        {
            _serviceManager = null;
            if (!RecycleChannelFactory_FeatureFlag)
            {
                _serviceManagerChannelFactory = null;
            }
        }

        internal void CloseService(string address)
		{
			if (_serviceManager != null)
                _serviceManager.CloseService(address);
		}

        /// <summary>
        /// Pour la mise en cache, vérifie que le service est bien démarré.
        /// Si non, appelle ActivateService et vérifie à nouveau. Throw exception si le service est toujours injoignable.
        /// </summary>
        protected internal void CheckService(string address)
        {
			// On any failure, the channel is rebuilt once. Only EndpointNotFoundException is
			// translated on the second try; other exceptions propagate.
			try
			{
				OpenServiceIfClosed(address);
			}
			catch (Exception)
			{
                CloseManager();

                CreateManager();

                try
				{
					OpenServiceIfClosed(address);
				}
				catch (EndpointNotFoundException e)
				{
                    ThrowEndPointException(e, address);
				}
			}
		}

		private void OpenServiceIfClosed(string address)
		{
                _serviceManager.OpenService(address);
		}

		#region IDispose
		public void Dispose()
		{
            Dispose(true);
            GC.SuppressFinalize(this);
		}

        void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseManager();
            }
        }
		#endregion

        void IApplicationHost.CheckService(string address)
        {
            CheckService(address);
        }

        void IApplicationHost.OpenService(string address)
        {
            OpenService(address);
        }
	}
}
