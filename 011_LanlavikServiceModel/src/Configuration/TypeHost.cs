namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Admissible values for opening WCF service at the loading.
    /// </summary>
    public enum TypeHost 
    {
        /// <summary>
        /// Opening through the BASE ServicesHost.exe tool if the WCF service is not opened correctly at the startup and when client apps is running.
        /// </summary>
        ServicesHostTools, 

        /// <summary>
        /// We assume that WCF is hosted and opened through IIS at the startup.
        /// </summary>
        ServicesHostIIS
    };
}
