using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Lanlavik.ServiceModel
{
    /// <remarks>
    /// <para>Methode appelée en début et en fin de chaque appel WCF.</para>
    /// <para>Utilisée par VipaApplicationParameterBase.</para>
    /// <para>Méthode appelée sur le recever.</para></remarks>
    public interface IServiceProviderCallEvents
    {
        void OnRegister(ServiceProvider owner);

        void OnUnRegister();

		/// <summary>
		/// Event raised before a call.
		/// </summary>
		/// <param name="serviceInfos"> Call informations. </param>
		void BeforeCall(CallDescription serviceInfos);

        /// <summary>
        /// Event raised after a call.
        /// </summary>
        /// <param name="serviceInfos"> Informations of the call. </param>
        void AfterCall(CallDescription serviceInfos);

        /// <summary>
        /// Event raised when a new channel is craeted
        /// </summary>
        /// <param name="channelFactory"> channelFactory to initYour envents </param>
        void OnCreateChannel(ChannelFactory channelFactory);
    }
}
