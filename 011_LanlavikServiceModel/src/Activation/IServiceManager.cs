/*
 * Defines the WCF contract for opening, closing and checking a service by its address, and all
 * three operations allow anonymous access.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lanlavik.ServiceModel;
using Lanlavik.Diagnostics;

namespace Lanlavik.ServiceModel.Activation
{
    #region Interface IServiceManager

    [ServiceContract]
    [StandardFaults]
    public interface IServiceManager : IServiceBase
    {
        [OperationContract]
        [AnonymousAccess]
        void OpenService(string address);

        /// <summary>
        /// This call is one-way, so the caller gets no reply and no fault back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [AnonymousAccess]
        void CloseService(string address);

        [OperationContract]
        [AnonymousAccess]
        bool IsOpenService(string address);
    }
    #endregion
}
