namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Overload the address to call the ExternalServiceManager of a partner application
    /// </summary>
    internal class SingleChannelExternalServiceManagerOverloadAddress
        : SingleChannelOverloadContractAddress
    {
        public SingleChannelExternalServiceManagerOverloadAddress(string address)
            : base(typeof(IExternalServiceManagerV1).ToString(), address)
        { }
    }
}
