/*
 * Copies the client's context into outgoing SOAP headers and takes SQL diagnostics out of replies.
 * BeforeSendRequest writes one string header per context property, then the resource aliases, the
 * client-origin flag and the App Insights entries. All of these headers use
 * ContextBase.ContextHeaderNamespace. AfterReceiveReply reads the SqlTraces and SqlQueries
 * collections from reply headers in that namespace. It stores them in CustomOperationContextState,
 * a dictionary that the creating endpoint behavior hands in and shares with its caller, so the
 * caller can read them after the call.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Text;
using Lanlavik.Data;
using Lanlavik.ServiceModel.Description;
using Lanlavik.Diagnostics.Tracing;
namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>
    /// Aspecet pour les paramètres de contexte côté client.
    /// </summary>
    /// <remarks>
    /// Date de création : 21/02/2013
    /// Date de modification : 07/05/2013
    /// </remarks>
    public class ClientContextMessageInspector : IClientMessageInspector
    {
        #region Fields

        /// <summary>
        /// Supplies the properties that are copied into headers on every send; it is read per
        /// request, not captured once, so later changes to the context reach later calls.
        /// </summary>
        private ClientContextBase _context;
        /// <summary>
        /// Contexte applicatif.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, object> CustomOperationContextState;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Obtient ou définit le contexte du service.
        /// </summary>
        public ClientContextBase Context
        {
            get
            {
                return _context;
            }
            set
            {
                _context = value;
            }
        }

        #endregion
        #region //NOSONAR - IClientMessageInspector Members

        /// <summary>
        /// Ajoute les propriétés du contexte en en-têtes de la requête avant son envoi au service.
        /// </summary>
        /// <param name="request">The message to be sent to the service.</param>
        /// <param name="channel">The client object channel.</param>
        public object BeforeSendRequest(ref Message request
            , IClientChannel channel)
        {
            // Both arguments are checked before any header work, so a null throws before the
            // message is changed.
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            // A ref parameter cannot be captured by a lambda, so the message reference is copied;
            // both names point at the same Message, and headers added through either appear on the
            // request.
            Message localRequest = request; // NOSONAR needed for lambda
            Context.Read<ClientContextBase>(context =>
            {
                foreach (string keys in context.Properties.Keys)
                {
                    // Starts with a null-valued header so a property whose value is null still
                    // produces a header, only with no content.
                    var v = new MessageHeader<string>(null);
                    if (context.Properties[keys] != null)
                    {
                        v = new MessageHeader<string>(context.Properties[keys].ToString());
                    }

                    // The property key becomes the header name; since dictionary keys are unique,
                    // each name is added once here.
                    MessageHeader header = v.GetUntypedHeader(keys, ContextBase.ContextHeaderNamespace);
                    localRequest.Headers.Add(header);
                }
            });
            // These run after the context headers, so the existence checks in the two later
            // helpers also see names that came from context properties and will not add them
            // twice.
            TransfertAliasResources(request);
            SetCallFromLanlavikClient(request);
            SetAppInsightsHeaderEntries(request);
            // No correlation state is needed, so AfterReceiveReply always receives null here.
            return null;
        }

        /// <summary>
        /// Called after an inbound reply message has been received but prior to passing it back to the client application.
        /// </summary>
        /// <param name="reply">The message to be transformed into types and handed back to the client application. </param>
        /// <param name="correlationState">Correlation state data.</param>
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // A one-way call has no reply, so there is nothing to inspect.
            if ((reply != null) && (reply.Headers != null))
            {
                foreach (MessageHeaderInfo header in reply.Headers)
                {
                    if (string.Equals(header.Namespace, ContextBase.ContextHeaderNamespace, StringComparison.Ordinal))
                    {
                        // Each collection is only stored when it deserializes to non-null and a
                        // shared dictionary was supplied; an existing entry from an earlier call
                        // is replaced rather than added, which avoids the duplicate-key exception
                        // from Add.
                        if (string.Equals(header.Name, ContextNamesBase.SqlTraces, StringComparison.Ordinal))
                        {
                            var traces = reply.Headers.GetHeader<Collection<SqlTrace>>(ContextNamesBase.SqlTraces, header.Namespace);
                            if ((traces != null) && (CustomOperationContextState != null))
                            {
                                if (CustomOperationContextState.ContainsKey(ContextNamesBase.SqlTraces))
                                {
                                    CustomOperationContextState[ContextNamesBase.SqlTraces] = traces;
                                }
                                else
                                {
                                    CustomOperationContextState.Add(ContextNamesBase.SqlTraces, traces);
                                }
                            }
                        }
                        else if (string.Equals(header.Name, ContextNamesBase.SqlQueries, StringComparison.Ordinal))
                        {
                            // Same handling as the traces branch, keyed by SqlQueries instead.
                            var queries = reply.Headers.GetHeader<Collection<SqlQuery>>(ContextNamesBase.SqlQueries, header.Namespace);
                            if ((queries != null) && (CustomOperationContextState != null))
                            {
                                if (CustomOperationContextState.ContainsKey(ContextNamesBase.SqlQueries))
                                {
                                    CustomOperationContextState[ContextNamesBase.SqlQueries] = queries;
                                }
                                else
                                {
                                    CustomOperationContextState.Add(ContextNamesBase.SqlQueries, queries);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void TransfertAliasResources(Message request)
        {
            StringBuilder sb = new StringBuilder();
            // Counting down from the alias count places ';' only between entries, e.g. two aliases
            // a→x and b→y give "a=x;b=y". The server inspector splits this text on ';' and then on
            // '=', and skips any piece without an '='.
            int count = ApplicationResources.Instance._resourcesAliases.Count;
            foreach (System.Collections.DictionaryEntry alias in ApplicationResources.Instance._resourcesAliases)
            {
                count--;
                sb.Append(alias.Key);
                sb.Append('=');
                sb.Append(alias.Value);
                if (count > 0)
                {
                    sb.Append(';');
                }
            }

            string aliases = sb.ToString();
            // With no aliases the built string is empty and no header is sent.
            if (!string.IsNullOrEmpty(aliases))
            {
                var v = new MessageHeader<string>(aliases);
                MessageHeader header = v.GetUntypedHeader(ContextNamesBase.ResourceAliases, ContextBase.ContextHeaderNamespace);
                request.Headers.Add(header);
            }
        }

        private static void SetCallFromLanlavikClient(Message request)
        {
            // FindHeader returns -1 when the name is absent, so the flag is only added if nothing
            // earlier set it. The server counts requests without this flag as external calls.
            if (request.Headers.FindHeader(ContextNamesBase.CallFromLanlavikClient, ContextBase.ContextHeaderNamespace) == -1)
            {
                var callFromLanlavikClientHeader = new MessageHeader<string>("true");
                MessageHeader header = callFromLanlavikClientHeader.GetUntypedHeader(ContextNamesBase.CallFromLanlavikClient, ContextBase.ContextHeaderNamespace);
                request.Headers.Add(header);
            }
        }

        private static void SetAppInsightsHeaderEntries(Message request)
        {
            // When either value is empty, none of the three App Insights headers is sent.
            if (!string.IsNullOrEmpty(AppInsightsTraceListener.AppInsightsInstrumentationKey) && !string.IsNullOrEmpty(AppInsightsTraceListener.AppInsightsSessionId))
            {
                var appInsightsInstrumentationKeyHeader = new MessageHeader<string>(AppInsightsTraceListener.AppInsightsInstrumentationKey);
                MessageHeader header = appInsightsInstrumentationKeyHeader.GetUntypedHeader(ContextNamesBase.AppInsightsInstrumentationKey, ContextBase.ContextHeaderNamespace);
                // Each header is added only when absent, so a same-named header already placed
                // from the context properties keeps its value.
                int index = request.Headers.FindHeader(header.Name, header.Namespace);
                if (index == -1)
                {
                    request.Headers.Add(header);
                }

                var appInsightsSessionIdHeader = new MessageHeader<string>(AppInsightsTraceListener.AppInsightsSessionId);
                header = appInsightsSessionIdHeader.GetUntypedHeader(ContextNamesBase.AppInsightsSessionId, ContextBase.ContextHeaderNamespace);
                index = request.Headers.FindHeader(header.Name, header.Namespace);
                if (index == -1)
                {
                    request.Headers.Add(header);
                }

                // The trace level is sent as an integer header carrying the numeric value of the
                // current level, unlike the other headers, which are strings.
                var appInsightsTraceLevelHeader = new MessageHeader<int>((int)AppInsightsTraceListener.CurrentTraceLevel);
                header = appInsightsTraceLevelHeader.GetUntypedHeader(ContextNamesBase.AppInsigthsTraceLevel, ContextBase.ContextHeaderNamespace);
                index = request.Headers.FindHeader(header.Name, header.Namespace);
                if (index == -1)
                {
                    request.Headers.Add(header);
                }
            }
        }

        #endregion
    }
}
