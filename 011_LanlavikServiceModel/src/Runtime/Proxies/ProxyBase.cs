namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Lanlavik.Configuration;
    using Lanlavik.Diagnostics;

    /// <summary>Base functionality of a contract interface implementation.</summary>
    public abstract class ProxyBase
    {
        #region Fields

        /// <summary>
        /// Cached for the process once the first read resolves it; null means not yet read.
        /// </summary>
        private static bool? _closeNetTcpChannelsAfterCall;

        #endregion

        #region Properties

        /// <summary>
        /// Définit si après chaque appel le canal doit se refermer automatiquement
        /// </summary>
        public bool CloseAfterCall { get; set; }

        /// <summary>Whether Net.Tcp channels are closed after each call; read from the setup parameters of the current side, false by default.</summary>
        [Browsable(false)]
        public static bool CloseNetTcpChannelsAfterCall
        {
            set
            {
                _closeNetTcpChannelsAfterCall = value;
            }
            get
            {
                if (!_closeNetTcpChannelsAfterCall.HasValue)
                {
                    // Set to false before the lookup, so if reading the parameters throws, or the
                    // side is neither Client nor Service, false stays cached and the lookup is not
                    // retried.
                    _closeNetTcpChannelsAfterCall = false;
                    try
                    {
                        if (StandardServiceParametersBase.StandardParameters.Side == Configuration.Side.Client)
                        {
                            _closeNetTcpChannelsAfterCall = Lanlavik.Configuration.SetupParameters.Default.Client.CloseNetTcpChannelsAfterCall;
                        }
                        else if (StandardServiceParametersBase.StandardParameters.Side == Configuration.Side.Service)
                        {
                            _closeNetTcpChannelsAfterCall = Lanlavik.Configuration.SetupParameters.Default.Service.CloseNetTcpChannelsAfterCall;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Even the trace is allowed to fail, so reading this property never
                        // throws.
                        try
                        {
                            Trace.Write(exception);
                        }
                        catch (Exception)
                        {
                            // We continue the execution, because the NetStandard code must be tolerant when not installed in a ZALNETRO context (Does not exists step)
                        }
                    }
                }
                return _closeNetTcpChannelsAfterCall.Value;
            }
        }

        #endregion
    }
}
