namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Type of WCF binding. Must match those of WCF "System.ServiceModel.Channels.Binding" or a null or static configured one.
    /// </summary>
    internal enum BindingType
    {
        /// <summary>
        /// The member names are meant to match the WCF binding element names, so renaming them
        /// would break that match.
        /// </summary>
        netNamedPipeBinding,
        netTcpBinding,
        basicHttpBinding,
        webHttpBinding
    }
}
