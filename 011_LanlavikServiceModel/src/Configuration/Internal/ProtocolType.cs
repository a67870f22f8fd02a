/*
 * The three protocol kinds by which contracts, explorers and proxy factories are grouped.
 */
namespace Lanlavik.ServiceModel.Configuration.Internal
{
    public enum ProtocolType
    {
        WCF,
        WCFStandard,
        SingleChannel
    }
}
