namespace Lanlavik.ServiceModel.Configuration.Internal
{
    public interface IApplicationHost
    {
        /// <summary>
        /// Testing WCF service is opened using through tthe BASE module called ServicesHost.exe 
        /// </summary>

        void CheckService(string address);

        /// <summary>
        /// Opening WCF service through the BASE module called ServicesHost.exe 
        /// </summary>
        void OpenService(string address);

    }
}
