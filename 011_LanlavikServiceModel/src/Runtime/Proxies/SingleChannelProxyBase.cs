/*
 * Base class for proxies that send each operation through a SingleChannelCaller and turn the reply
 * into a return value, updated ref/out arguments or a fault. CallMethod blocks on the asynchronous
 * caller through AsyncUtil. The retry hooks decide whether a failed call is repeated and pass
 * detailed server faults to the ServiceProvider as unhandled service exceptions. The open, close
 * and call notification members do nothing.
 */
#region using directives
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Description;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Runtime.Addressing;

#endregion

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
	public class SingleChannelProxyBase : IServiceProxyBase, IProxyBase
	{
		protected readonly SingleChannelCaller _caller;
		readonly ClientContextBase _clientContext;
		readonly ServiceProvider _serviceProvider;

		public SingleChannelProxyBase(SingleChannelCaller caller, ServiceProvider serviceProvider, ClientContextBase clientContext)
		{
			_caller = caller;
			_serviceProvider = serviceProvider;
			_clientContext = clientContext;
		}

		public ServiceProvider ServiceProvider
		{
			get { return _serviceProvider; }
		}



        protected object CallMethod(Type contractType, string operationName, params SingleChannelCallParameter[] parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");

            // GetContract throws when the type is not a valid service contract, so a wrong type
            // fails before any call is sent.
            ContractDescription.GetContract(contractType);

            // AsyncUtil starts the call on the thread pool, so awaits inside it do not depend on
            // the blocked thread's synchronization context.
            var response = AsyncUtil.RunSync(() => _caller.Call(this.ServiceProvider, contractType, operationName, parameters, _clientContext));

            // Throw exception if any occured
            if (response.Exception == null && string.IsNullOrEmpty(response.Error))
            {
                // RefParameters holds values only for non-In arguments, in order. For (In a, Ref
                // b, Out c), entry 0 goes to b and entry 1 goes to c.
                int j = 0;

                for (int i = 0; i < parameters.Count(); i++)
                {
                    if (parameters[i].Modifier != SingleChannelCallParameterModifier.In)
                    {
                        parameters[i].Value = response.RefParameters[j++].Value;
                    }
                }

                return response.Response;
            }
            else
            {
                // A server exception becomes FaultException<ExceptionDetail> carrying its detail,
                // and an error string becomes a plain FaultException.
                if (response.Exception != null) throw new FaultException<ExceptionDetail>(response.Exception, new FaultReason("Exception thrown by the server. Please look at the Detail property for more information."));
                else if (!string.IsNullOrEmpty(response.Error)) throw new FaultException(response.Error);
                else throw new FaultException();
            }
        }

        #region IServiceProxyBase Members

        public void Abort()
        {

        }


        public void Close()
        {

        }

        public void OnCreate()
        {
        }

        public void Open()
        {

        }

        public void BeforeCall(string methodName)
        {

        }

        public void AfterCall(string methodName)
        {

        }

        public bool OnExceptionCall(Exception ex, int retryCount)
        {
            FaultException<ExceptionDetail> faultEx = ex as FaultException<ExceptionDetail>;
            // Detailed faults other than authentication failures are reported and not retried.
            // Authentication faults and all other exceptions go to HandleException.
            if (faultEx != null
                && (faultEx.Detail == null
                      || faultEx.Detail.Type != typeof(LanlavikAuthenticationException).FullName))
            {
                this.OnFaultException(ex as FaultException);
                return false;
            }
            else
            {
                return this.HandleException(ex, retryCount);
            }
        }

        public void OnFaultException(FaultException ex)
        {
            FaultException<ExceptionDetail> ex1 = ex as FaultException<ExceptionDetail>;
            if (ex1 != null)
            {
                // The report joins the reason, a localized line built from the fault code name,
                // and the inner exception's type, message and stack trace. Faults without
                // ExceptionDetail are not reported.
                string s = ex1.Reason + " \n";
                s += Lanlavik.FrameworkResources.Instance.GetString("Main.UniqueId", ex1.Code.Name) + "\n";
                s += "Original Exception Type : " + ex1.Detail?.InnerException?.Type + "\n";
                s += "Original Exception Message :  " + ex1.Detail?.InnerException?.Message + "\n";
                s += "Original StackTrace : " + ex1.Detail?.InnerException?.StackTrace;
                _serviceProvider.DoUnhandledServiceException(new UnhandledServiceException(s, ex1));
            }
        }

        public bool HandleException(Exception ex, int retryCount)
        {
            bool rt = false;

            if (_serviceProvider != null)
            {
                rt = rt || _serviceProvider.OnExceptionCall(ex, retryCount);
            }

            // A count of 0 always retries. Later counts retry only when the provider asks and the
            // count is below its MaxRetryCount; with a maximum of 3, counts 1 and 2 retry and 3
            // stops. Without a provider, only count 0 retries.
            return ((retryCount == 0) || (rt && (retryCount < (_serviceProvider == null ? ServiceProvider.GlobalMaxRetryCount : _serviceProvider.MaxRetryCount))));
        }

        #endregion
	}

    internal static class AsyncUtil
    {
        private static readonly System.Threading.Tasks.TaskFactory _taskFactory = new
        System.Threading.Tasks.TaskFactory(System.Threading.CancellationToken.None,
            System.Threading.Tasks.TaskCreationOptions.None,
            System.Threading.Tasks.TaskContinuationOptions.None,
            System.Threading.Tasks.TaskScheduler.Default);

        /// <summary>
        /// StartNew returns a task of a task. Unwrap yields the inner task, and
        /// GetAwaiter().GetResult() blocks and rethrows the original exception rather than an
        /// AggregateException.
        /// </summary>
        internal static void RunSync(Func<System.Threading.Tasks.Task> task)
          => _taskFactory.StartNew<System.Threading.Tasks.Task>(task).Unwrap().GetAwaiter().GetResult();

        internal static TResult RunSync<TResult>(Func<System.Threading.Tasks.Task<TResult>> task)
          => _taskFactory.StartNew<System.Threading.Tasks.Task<TResult>>(task).Unwrap<TResult>().GetAwaiter().GetResult();
    }
}
