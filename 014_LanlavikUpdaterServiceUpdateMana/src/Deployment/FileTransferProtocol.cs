namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// How a client fetches a package: the "Protocol" part of "Protocol:Address".
    /// </summary>
    public enum FileTransferProtocol
    {
        File,
        Redirect,
        Stream,
        FileByHttp
    }
}
