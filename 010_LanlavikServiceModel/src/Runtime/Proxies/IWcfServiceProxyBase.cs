namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>A proxy whose calls go through a WCF channel.</summary>
    public interface IWcfServiceProxyBase : IServiceProxyBase
    {
        /// <summary>The host that opens the service on demand.</summary>
        Configuration.Internal.IApplicationHost ApplicationHost { get; set; }
    }
}
