using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Lanlavik.ServiceModel
{
    /// <remarks>Méthode appelée en début et en fin de chaque appel WCF.</remarks>
    public interface IServiceProviderManagementEvents
    {
        #region Public methods

        /// <summary>
        /// Called when service fault has occured.
        /// </summary>
        /// <param name="ex"> Inner faut exception. </param>
        void UnhandledServiceException(UnhandledServiceException ex);

        #endregion
    }

    internal interface IServiceProviderManagementInternalEvents : IServiceProviderManagementEvents
    {
        /// <summary>
        /// Same retry convention as IProxyBase.OnExceptionCall: true means retry.
        /// </summary>
        bool OnExceptionCall(Exception ex, int retryCount, ServiceProvider serviceProvider);
    }
}
