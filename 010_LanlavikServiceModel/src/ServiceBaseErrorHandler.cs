namespace Lanlavik.ServiceModel
{
    using System;
    using System.Runtime.CompilerServices;
    using Lanlavik.Data.SqlClient;
    using Lanlavik.Diagnostics;
    using Lanlavik.Diagnostics.Tracing;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Classe interne permettant de tracer les exceptions non catchées.
    /// </summary>
    internal class ServiceBaseErrorHandler : IErrorHandler
    {
        #region Private things

        /// <summary>
        /// Code unique d'identification des exceptions lorsque qu'elles remontent les couches,
        /// avec les informations de l'application, rangés sous chaque exception.
        /// </summary>
        /// <remarks>
        /// Ce code sera indiqué dans la FaultException s'il elle est levée.
        /// </remarks>
        private readonly ConditionalWeakTable<Exception, Tuple<Guid, TraceContext>> _faultTraces = new ConditionalWeakTable<Exception, Tuple<Guid, TraceContext>>();

        #endregion

        #region IErrorHandler Members

        /// <summary>
        /// Called by WCF for handled exceptions
        /// </summary>
        /// <param name="error">The unhandled exception.</param>
        /// <returns>Indicating whether WCF abort the client session or not.</returns>
        bool System.ServiceModel.Dispatcher.IErrorHandler.HandleError(Exception error)
        {
#pragma warning disable CA1307 // Specify StringComparison for clarity
#pragma warning disable IW0002 // Disable Error tag on MWC Source generator (MWC)
            // Faults already declared by the operation are neither traced nor counted as handled
            // here.
            if (error is FaultException)
            {
                return false;
            }
#pragma warning restore IW0002 // Disable Error tag on MWC Source generator (MWC)
#pragma warning restore CA1307 // Specify StringComparison for clarity
            // The code and trace context are those that ProvideFault, which WCF calls before
            // HandleError, kept for this error, so the trace carries the same code as the fault
            // sent to the client, even when other requests fail meanwhile.
            Tuple<Guid, TraceContext> faultTrace = _faultTraces.GetValue(error, e => Tuple.Create(Guid.Empty, new TraceContext()));

            // In debug mode every exception, communication errors included, is traced with a note;
            // otherwise communication errors are skipped.
            if (ServiceApplicationBase.IsDebugModeActivate())
            {
                Trace.Write(faultTrace.Item2, error, faultTrace.Item1, "(Exception tracée car debug mode actif). ");
            }
            else
            {
                if (!(error is CommunicationException))
                {
                    Trace.Write(faultTrace.Item2, error, faultTrace.Item1);
                }
            }

            return (true);
        }

        /// <summary>
        /// Provides a fault. The Fault is returned to the caller.
        /// </summary>
        /// <param name="error">The error exception.</param>
        /// <param name="version">The message version.</param>
        /// <param name="fault">No used.</param>
        void System.ServiceModel.Dispatcher.IErrorHandler.ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Rappel d'internet explorer
            // Les IE 8 ou encore inferieur ne peuvent lire les retour dont le contenu n'est pas du Xml.
            // Le but est de rattrapper l'exception
            // Ne pas proposer le message d'erreur de l'exception.
            // Mettre le message decrivant l'exception dans le détail de la defaultfaultexception
            // Ici comportement pour IE 8 ou encore inferieur in fine le contenu est des messages a afficher pour le poste utilisateur. (pas le code source)

            // Uniquement Si un fault est prevu dans la méthode on ne le traite pas (dans le cas d'contraire c'est pour internet explorer 8)
            if (error != null && !(error is FaultException))
            {
                string faultMessage = null;
                // A new code per error lets the client's fault be matched with the server trace.
                Guid uniqueCode = Guid.NewGuid();
                TraceContext exceptionApplicationInformations;

                if (ServiceApplicationBase.Instance != null)
                {
                    try
                    {
                        exceptionApplicationInformations = ServiceApplicationBase.Instance.GetCurrentApplicationTraceContext();
                    }
                    catch (ObjectDisposedException)
                    {
                        // The application may be disposed while shutting down; an empty context
                        // still lets the fault be built.
                        exceptionApplicationInformations = new TraceContext();
                    }
                }
                else
                {
                    exceptionApplicationInformations = new TraceContext();
                }

                _faultTraces.Remove(error);
                _faultTraces.Add(error, Tuple.Create(uniqueCode, exceptionApplicationInformations));

                // Database maintenance messages are meant for the user, so they are sent as is;
                // any other error gets a generic message.
                if (error is DataBaseMaintenanceException)
                {
                    faultMessage = error.Message;
                }
                else
                {
                    faultMessage = FrameworkResources.Instance.GetString("Errors.UnhandledServiceException");
                }

                // The code is written as an XML name: Mono rejects a GUID that starts with a digit
                // (the client then gets no fault at all), so that character is escaped
                // (XmlConvert.DecodeName gives the GUID back).
                FaultCode code = new FaultCode(System.Xml.XmlConvert.EncodeLocalName(uniqueCode.ToString()));
                FaultReason faultReason = new FaultReason(faultMessage);

                bool includeExceptionDetail = ServiceApplicationBase.IsDebugModeActivate();

                ApplicationFault appFault = new ApplicationFault();
                // Exception text and stack trace leave the server only in debug mode.
                appFault.OrigineExceptionMessage = includeExceptionDetail ? error.Message : faultMessage;
                appFault.OrigineStackTrace = includeExceptionDetail ? error.StackTrace : null;
                appFault.OrigineDate = DateTime.Now;
                appFault.OrigineExceptionType = error.GetType().Name;

                var fe = new FaultException<ApplicationFault>(appFault, faultReason, code);

                var mf = fe.CreateMessageFault();
                // The action is the fault type name so clients can recognise the fault.
                fault = System.ServiceModel.Channels.Message.CreateMessage(version, mf, appFault.GetType().Name);
            }
        }

        #endregion
    }
}
