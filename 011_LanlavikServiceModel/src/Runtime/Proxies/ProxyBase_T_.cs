namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Lanlavik.Configuration;
    using Lanlavik.Diagnostics;
    using System.ServiceModel.Description;

    /// <summary>Base functionality of a contract interface implementation.</summary>
    /// <typeparam name="TInterface">The contract interface type.</typeparam>
    public abstract class ProxyBase<TInterface> : ProxyBase, IProxyBase where TInterface : class
    {
        /// <summary>The interface.</summary>
        protected abstract TInterface InnerInterface { get; }

        /// <summary>Must be ran before a web service call.</summary>
        /// <param name="methodName">The method name.</param>
        public abstract void BeforeCall(string methodName);

        /// <summary>Must be ran after a web service call.</summary>
        /// <param name="methodName">The method name.</param>
        public abstract void AfterCall(string methodName);

        /// <summary>Be called after that an exception is caugth an exception, return value shouldd be true to retrycall.</summary>
        /// <param name="ex">Caught exception to deal with.</param>
        /// <returns> if true method invoke retry </returns>
        public abstract bool OnExceptionCall(Exception ex);

        /// <summary>Be called after that an exception is caugth an exception, return value shouldd be true to retrycall.</summary>
        /// <param name="ex">Caught exception to deal with.</param>
        /// <param name="retryCount">Number already retried.</param>
        /// <returns> if true method invoke retry </returns>
        public abstract bool OnExceptionCall(Exception ex, int retryCount);

        /// <summary>Be called after second call caught an exception.</summary>
        /// <param name="ex">Caught exception to deal with.</param>
        public abstract void OnExceptionSecondCall(Exception ex);

        /// <summary>
        /// Be called on fault exception for logging purpose.
        /// </summary>
        /// <param name="ex">Fault exception.</param>
        public abstract void OnFaultException(FaultException ex);

        /// <summary>Allows to disable the log of exceptions.</summary>
        [Browsable(false)]
        internal virtual bool IsLogOnExceptionDisabled { get; set; } = false;
    }
}
