namespace Lanlavik.Progiciel.Deployment
{
    /// <summary>
    /// How files should be transfered
    /// </summary>
    public enum FileTransferProtocol
    {
        /// <summary>
        /// Transfer by copying files
        /// </summary>
        File,
        /// <summary>
        /// Transfer by redirection
        /// </summary>
        Redirect,
        /// <summary>
        /// Transfer with streaming
        /// </summary>
        Stream,
        /// <summary>
        /// Transfer through http
        /// </summary>
        FileByHttp
    }
}
