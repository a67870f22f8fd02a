/*
 * Invokes a service contract operation on an implementation instance by name. It reads the
 * contract's operation description to find the synchronous method and whether the operation is
 * one-way, checks the parameter count, and runs the authorization check against the token context.
 * Only then does it invoke the method by reflection. One-way calls are started on a long-running
 * task and return null without waiting, while other calls return the method's result and rethrow
 * its exceptions. Each step is traced through an optional logger.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Lanlavik.ServiceModel.Security;
using Microsoft.Extensions.Logging;
using Lanlavik.Security;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Permettra d'appeler les methodes d'une contract depuis une expression
    /// </summary>
    internal class ServiceImplementationCaller
    {
        /// <summary>
        /// Its TokensContext is handed to a new ServiceAuthenticationChecker on every call, and
        /// both constructors ensure it is not null.
        /// </summary>
        private readonly ITokensContextAccessor _tokenRepositoryAccessor;
        /// <summary>
        /// Optional: when null, Log still formats each message but InternalLog drops it.
        /// </summary>
        private readonly ILogger _logger = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceImplementationCaller()
        {
            // The parameterless form uses the shared accessor and no logger, so nothing is logged.
            this._tokenRepositoryAccessor = TokensContextAccessor.Instance;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="tokenRepositoryAccessor">tokenRepositoryAccessor</param>
        public ServiceImplementationCaller(ILogger logger, ITokensContextAccessor tokenRepositoryAccessor)
        {
            this._logger = logger;
            this._tokenRepositoryAccessor = tokenRepositoryAccessor;

            // A null accessor falls back to the shared instance, as in the parameterless constructor,
            // whatever the endpoint authentication.
            if (this._tokenRepositoryAccessor == null)
            {
                this._tokenRepositoryAccessor = TokensContextAccessor.Instance;
            }
        }

        /// <summary>
        /// Returns the invoked method's result, or null for one-way operations and void methods.
        /// Throws ArgumentNullException for a null instance, and ArgumentException when no method
        /// is found or the counts differ. The parameters array must not be null, since its Length
        /// is read.
        /// </summary>
        internal object CallWithOperationContract(object instance, Type contractType, string operationName, object[] parameters, string accessToken)
        {
            this.Log(LogLevel.Debug, "\tServiceImplementationCaller.CallWithOperationContract method : " + operationName, true, true);

            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance), "The parameter instance in the method ServiceImplementationCaller.CallWithOperationContract should not be null !");
            }

            MethodInfo method = null;
            bool isOneWay = false;

            this.Log(LogLevel.Trace, "\tB", true, true);
            // Lookup goes through contractType, not the instance's type, so the method invoked is
            // the contract's method, called on instance.
            ContractDescription contractDescription = ContractDescription.GetContract(contractType);
            this.Log(LogLevel.Trace, "\tC", true, true);
            if (contractDescription != null)
            {
                this.Log(LogLevel.Debug, "\tServiceImplementationCaller Found a contract description for type : " + contractType.Name, true, true);
                // The match is ordinal and uses the description's operation name, so "getData"
                // does not find an operation named "GetData".
                var operationDescription = contractDescription.Operations.OfType<OperationDescription>().FirstOrDefault(description => string.Equals(description.Name, operationName, StringComparison.Ordinal));
                if (operationDescription != null)
                {
                    this.Log(LogLevel.Trace, "\tE", true, true);
                    // SyncMethod and IsOneWay are read by reflection; when a property is not
                    // found, method stays null or isOneWay stays false.
                    System.Reflection.PropertyInfo syncMethodPropertyInfo = typeof(OperationDescription).GetProperty("SyncMethod");
                    this.Log(LogLevel.Trace, "\tF", true, true);
                    if (syncMethodPropertyInfo != null)
                    {
                        this.Log(LogLevel.Trace, "\tG", true, true);
                        method = syncMethodPropertyInfo.GetValue(operationDescription) as MethodInfo;
                    }

                    this.Log(LogLevel.Trace, "\tH", true, true);
                    PropertyInfo isOneWayProperty = typeof(OperationDescription).GetProperty("IsOneWay");
                    this.Log(LogLevel.Trace, "\tI", true, true);
                    if (isOneWayProperty != null)
                    {
                        this.Log(LogLevel.Trace, "\tJ", true, true);
                        isOneWay = (bool)isOneWayProperty.GetValue(operationDescription);
                    }
                    this.Log(LogLevel.Trace, "\tK", true, true);
                }

                this.Log(LogLevel.Trace, "\tL", true, true);
            }

            this.Log(LogLevel.Trace, "\tM", true, true);
            if (method != null)
            {
                this.Log(LogLevel.Debug, "\tServiceImplementationCaller Found a methodInfo for :" + operationName, true, true);
                var methodParameters = method.GetParameters();
                this.Log(LogLevel.Trace, "\tO", true, true);
                // For example, a two-parameter method given three arguments fails here, before any
                // authorization check.
                if (methodParameters.Length != parameters.Length)
                {
                    throw new ArgumentException("The number of parameters in the method " + operationName + " is different from the number of items in the argument parameters !", nameof(parameters));
                }

                this.Log(LogLevel.Trace, "\tM", true, true);
                // Authorization runs before invocation, so a rejection raised by the checker stops
                // the call before the implementation executes.
                ServiceAuthenticationChecker serviceAuthenticationChecker = new ServiceAuthenticationChecker(this._tokenRepositoryAccessor.TokensContext);
                serviceAuthenticationChecker.CheckAuthorization(method, accessToken);

                object ret = null;

                try
                {
                    if (isOneWay)
                    {
                        ret = null;
                        Action action = () => method.Invoke(instance, parameters);
                        // The task is not awaited and ret stays null. An exception thrown by
                        // method.Invoke inside the task does not reach the catch below, which only
                        // sees failures raised while starting the task.
                        Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);
                    }
                    else
                    {
                        // Exceptions raised by the implementation come wrapped in
                        // TargetInvocationException and are rethrown as they are by the catch.
                        ret = method.Invoke(instance, parameters);
                    }
                }
                catch (Exception)
                {
                    // Only the request-reply path rethrows, while the one-way path swallows the
                    // failure and returns null.
                    if (!isOneWay)
                    {
                        this.Log(LogLevel.Trace, "\tQ", true, true);
                        throw;
                    }

                    this.Log(LogLevel.Trace, "\tR", true, true);
                    ret = null; // Le call a échoué mais comme c'est une opération asynchrone, on ne fait rien
                }

                this.Log(LogLevel.Trace, "\tS", true, true);
                return ret;
            }
            else
            {
                // Reached when there is no description, no operation with that name, or no
                // SyncMethod value; the message names the instance's runtime type.
                throw new ArgumentException("The method " + operationName + " does not exist or is not public on the type " + instance.GetType().Name + " !", nameof(operationName));
            }
        }

        #region Logging
        /// <summary>
        /// Every call in this class passes true for both flags. For example, "\tB" at 14:03:07.045
        /// becomes a new line followed by "[date - 14:03:07.045] \tB", with the date and time text
        /// depending on the current culture.
        /// </summary>
        private void Log(LogLevel logLevel, string message, bool withLogTime = true, bool withReturn = false)
        {
            string text = "";
            if (withLogTime)
            {
                DateTime now = DateTime.Now;
                text = string.Format(CultureInfo.InvariantCulture, "[{0} - {1}.{2:000}] {3}", now.ToShortDateString(), now.ToLongTimeString(), now.Millisecond, message);
            }
            else
            {
                text = string.Format(CultureInfo.InvariantCulture, "{0}", message);
            }

            if (withReturn)
            {
                text = Environment.NewLine + text;
            }

            this.InternalLog(logLevel, text);
        }

        /// <summary>
        /// Transmet le message au logger, s'il y en a un
        /// </summary>
        /// <param name="logLevel"></param>
        /// <param name="message"></param>
        private void InternalLog(LogLevel logLevel, string message)
        {
            // Without a logger, messages are discarded silently, so tracing never throws here.
            if (this._logger != null)
            {
                this._logger.Log(logLevel, message);
            }
        }
        #endregion
    }
}
