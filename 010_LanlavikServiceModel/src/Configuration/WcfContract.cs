/*
 * A contract that reuses ContractBase's name and implementation-type handling and reports its
 * protocol as WCF.
 */
using System.Xml.Serialization;



namespace Lanlavik.ServiceModel.Configuration
{
    internal class WcfContract : ContractBase, IContractForWcf
    {
        public override Lanlavik.ServiceModel.Configuration.Internal.ProtocolType ProtocolType => Lanlavik.ServiceModel.Configuration.Internal.ProtocolType.WCF;

        internal WcfContract(string name, string implementationType)
            : base(name, implementationType)
        {
        }
    }
}
