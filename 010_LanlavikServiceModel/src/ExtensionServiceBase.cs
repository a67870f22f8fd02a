namespace Lanlavik.ServiceModel
{
    using Lanlavik.ServiceModel.Runtime.Proxies;

    /// <summary>
    /// Permet de rajouter des methodes d'extension à IServiceBase.
    /// </summary>
    public static class ExtensionServiceBase
    {
        /// <summary>
        /// Permet de fermer un service.
        /// </summary>
        /// <param name="serviceBase">Le service à fermer.</param>
        public static void CloseService(this IServiceBase serviceBase)
        {
            if (serviceBase is IServiceProxyBase serviceProxyBase)
            {
                // The service type is taken from the first generic argument of the proxy's base
                // class, so only proxies deriving directly from a generic base can be closed; any
                // other service is left untouched.
                serviceProxyBase.ServiceProvider.CloseService(serviceProxyBase.GetType().BaseType.GetGenericArguments()[0]);
            }
        }
    }
}
