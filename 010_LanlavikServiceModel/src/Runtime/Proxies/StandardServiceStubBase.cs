using System;
using System.Linq;
using Lanlavik.ServiceModel.Configuration;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// Base class of stub classes to allow standard potential override with custom implementations 
    /// </summary>
    public abstract class StandardServiceStubBase<TInterface> : ServiceBase where TInterface : class
    {
        private TInterface _innerInterface;

        /// <summary>
        /// Get the stub's associated interface implementation
        /// </summary>
        protected TInterface InnerInterface
        {
            get
            {
                // Resolution is lazy and cached: the first successful resolution is kept for the
                // lifetime of the stub.
                if (_innerInterface == null)
                {
                    // The resolver may return either an instance of the interface or a type name
                    // string that points to a registered server-side class.
                    object result = ServiceResolver.Instance.Resolve(typeof(TInterface).FullName);

                    _innerInterface = result as TInterface;

                    if (_innerInterface == null)
                    {
                        // Try to resolve the server-side name (.Service class)
                        string innerInterfaceName = result as string;

                        if (!string.IsNullOrEmpty(innerInterfaceName))
                        {
                            // Standard proxy and stub types are excluded so the name does not
                            // resolve back to a generated wrapper, which would loop on itself.
                            RegisterClassInfo registerClassInfo =
                                AssemblyServicesAttribute.RegisterServicesList.FirstOrDefault(item =>
                                    (item.FullNameType == innerInterfaceName
                                     || item.FullNameType.EndsWith("." + innerInterfaceName, StringComparison.Ordinal))
                                    && !StandardContractsAndServicesHelper.IsStandardProxyName(item.FullNameType)
                                    && !StandardContractsAndServicesHelper.IsStandardStubName(item.FullNameType));

                            Type innerInterfaceType = registerClassInfo.AlmostFullNameType != null
                                ? Type.GetType(registerClassInfo.AlmostFullNameType)
                                : null;

                            if (innerInterfaceType != null)
                            {
                                _innerInterface = Activator.CreateInstance(innerInterfaceType) as TInterface;
                            }
                        }
                    }

                    // Failing here, at first use, keeps a stub from silently calling a null
                    // implementation.
                    if (_innerInterface == null)
                    {
                        throw new InvalidOperationException("_innerInterface should not be null ! The type of the interface is " +
                                                            typeof(TInterface).FullName);
                    }
                }

                return _innerInterface;
            }
        }

        /// <summary>
        /// Method to call after the call onto the service.
        /// </summary>
        public virtual void AfterCall(string methodName)
        {
        }

        /// <summary>
        /// Method to call before the call onto the service.
        /// </summary>
        public virtual void BeforeCall(string methodName)
        {
        }

        /// <summary>
        /// Method to call when an exception occured (for proxy).
        /// </summary>
        public virtual bool OnExceptionCall(Exception ex, int retryCount)
        {
            // By default a stub never retries; the caller handles the exception.
            return false;
        }
    }
}
