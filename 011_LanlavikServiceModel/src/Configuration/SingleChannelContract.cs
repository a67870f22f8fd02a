/*
 * Contract for the single-channel protocol: it keeps the base name and implementation type and
 * always reports ProtocolType.SingleChannel.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    internal class SingleChannelContract : ContractBase
    {
        public override Lanlavik.ServiceModel.Configuration.Internal.ProtocolType ProtocolType => Lanlavik.ServiceModel.Configuration.Internal.ProtocolType.SingleChannel;

        #region Constructor
        internal SingleChannelContract(string name, string implementationType)
            : base(name, implementationType)
        {
        }
        #endregion Constructor
    }
}
