using System;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// Interface de base
    /// </summary>
    public interface IProxyBase
    {
        void BeforeCall(string methodName);
        void AfterCall(string methodName);

        /// <returns>True : retry. False : exception to catch</returns>
        Boolean OnExceptionCall(Exception ex,int retryCount);
    }
}
