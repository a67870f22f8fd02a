using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.ServiceModel.Activation;
using Lanlavik.ServiceModel.Description;
namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>
    /// Données de corrélation entre la réception de la requête et l'envoi de la réponse.
    /// </summary>
    /// <remarks>
    /// Date de création : 21/02/2013
    /// Date de modification : 07/05/2013
    /// </remarks>
    internal class CorrelationDatas
    {
        #region //NOSONAR - Properties
        /// <summary>
        /// Récupère ou défini si le tracing est activé ou non.
        /// </summary>
        public bool IsSqlTracingEnabled { get; set; }
        /// <summary>
        /// Récupère ou défini le gestionnaire des requêtes SQL.
        /// </summary>
        public SqlQueriesListenerForCurrentOperation SqlQueriesListener { get; set; }
        #endregion // Properties
    }

    /// <summary>
    /// Représente le gestionnaire des appels de services.
    /// </summary>
    internal class ServerContextMessageDispatcherInspector : IDispatchMessageInspector
    {
        #region // NOSONAR - MEMBRES INTERNE

        /// <summary>
        /// Static, so it counts external calls across every endpoint and host in the process.
        /// </summary>
        private static uint _externalServiceCallsCount = 0;

        internal static uint ExternalServiceCallCount
        {
            get { return _externalServiceCallsCount; }
        }

        #endregion // MEMBRES INTERNE

        #region // NOSONAR - Méthodes IDispatchMessageInspector Members

        /// <summary>
        /// Called after an inbound message has been received but prior to the message being dispatched to the intended operation. This method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="channel">The incoming channel.</param>
        /// <param name="instanceContext">The current service instance.</param>
        /// <returns>This object can be used to correlate the state of the operation instance across the <see cref="AfterReceiveRequest"/>, 
        /// and <see cref="BeforeSendReply"/> calls.</returns>
        /// <seealso cref="AppInsightsTraceListener"/>
        public object AfterReceiveRequest(ref Message request
          , IClientChannel channel
          , InstanceContext instanceContext)
        {
            // Cleared first so that aliases from a previous request never carry over to this one.
            ApplicationResources.Instance._resourcesAliases.Clear();
            // Get Variables for current operation from the request
            if (request.Headers.FindHeader(ContextNamesBase.ResourceAliases, ContextBase.ContextHeaderNamespace) > -1)
            {
                string aliasHeader = request.Headers.GetHeader<string>(ContextNamesBase.ResourceAliases, ContextBase.ContextHeaderNamespace);
                string[] resourceAliasesSplit = aliasHeader.Split(';');
                foreach (string resource in resourceAliasesSplit)
                {
                    string[] aliasSplit = resource.Split('=');
                    // Entries without '=' are skipped, empty ones included. Anything after a
                    // second '=' is dropped.
                    if (aliasSplit.Length < 2)
                    {
                        continue;
                    }

                    ApplicationResources.Instance.SetResourcesAlias(aliasSplit[0], aliasSplit[1]);
                }
            }
            var ServiceContext = new ServiceContextBase(request.Headers.To.Scheme);
            foreach (MessageHeaderInfo header in request.Headers)
            {
                // ResourceAliases is excluded because it was already applied above. Every other
                // context-namespace header becomes a string property, and a later header with the
                // same name overwrites an earlier one.
                if (string.Equals(header.Namespace, ContextBase.ContextHeaderNamespace, StringComparison.Ordinal) && !string.Equals(header.Name, ContextNamesBase.ResourceAliases, StringComparison.Ordinal))
                {
                    ServiceContext.Properties[header.Name] = request.Headers.GetHeader<string>(header.Name, ContextBase.ContextHeaderNamespace);
                }
            }

            // A request without the client marker counts as an external call.
            if (!ServiceContext.IsCallFromLanlavikClient)
            {
                _externalServiceCallsCount++;
            }
            ServiceContext.NotifyContextChange();

            OperationContext.Current.IncomingMessageProperties.Add("ServiceContext", ServiceContext);
            // Prepare threading for current operation 

            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(ServiceContext.Language.Name);
            // Both cultures follow the language sent by the caller, so formatting inside the
            // operation matches the client.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(ServiceContext.Language.Name);
            SqlQueriesListenerForCurrentOperation queriesListener = null;
            // A client that asks for SQL tracing gets the operation's SQL traces and queries back
            // in the reply headers (BeforeSendReply).
            if (ServiceContextBase.Current.IsSqlTracingEnabled)
            {
                SqlTraceListenerForCurrentOperation.StartTracingCurrentOperation();
                queriesListener = new SqlQueriesListenerForCurrentOperation();
                queriesListener.StartCollectingSqlQueries();
            }

            // The host is taken as a CustomServiceHost. The stopwatch restarts on every request,
            // and the pending count raised here is lowered in OperationCompleted, set up in
            // BeforeSendReply.
            var clock = OperationContext.Current.Host as CustomServiceHost;
            clock.Chrono.Reset();
            clock.Chrono.Start();
            clock.PendingOperationCount++;

            // The listener is non-null only when SQL tracing is on, and BeforeSendReply keys off
            // it.
            return new CorrelationDatas
            {
                IsSqlTracingEnabled = ServiceContextBase.Current.IsSqlTracingEnabled,
                SqlQueriesListener = queriesListener
            };
        }

        /// <summary>
        /// Called after the operation has returned but before the reply message is sent.
        /// </summary>
        /// <param name="reply">The reply message. This value is null if the operation is one way.</param>
        /// <param name="correlationState">The correlation object returned from the <see cref="AfterReceiveRequest"/> method.</param>
        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            var correlationDatas = correlationState as CorrelationDatas;
            if (correlationDatas != null && correlationDatas.SqlQueriesListener != null)
            {
                // Collection stops even for one-way operations; headers are only added when there
                // is a reply.
                correlationDatas.SqlQueriesListener.StopCollectingSqlQueries();
                if (reply != null)
                {
                    reply.Headers.Add(MessageHeader.CreateHeader(ContextNamesBase.SqlTraces, ContextBase.ContextHeaderNamespace, ServiceContextBase.Current.SqlTraces));
                    reply.Headers.Add(MessageHeader.CreateHeader(ContextNamesBase.SqlQueries, ContextBase.ContextHeaderNamespace, correlationDatas.SqlQueriesListener.SqlQueries));
                }
            }

            OperationContext currentOperationContext = System.ServiceModel.OperationContext.Current;
            // The decrement waits for OperationCompleted, so the pending count covers the
            // operation until it fully completes, not just until the reply is built.
            currentOperationContext.OperationCompleted += new EventHandler(delegate (object sender, EventArgs e)
            {
                var iso = (((sender as OperationContext).Host) as CustomServiceHost);
                iso.PendingOperationCount--;
            });
            // Frees the AppInsights call-context slot so it does not flow into the next call on
            // this thread.
            System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot(AppInsightsTraceListener.CurrentAppInsightsConfiguration);
        }

        #endregion // Méthodes IDispatchMessageInspector Members
    }
}
