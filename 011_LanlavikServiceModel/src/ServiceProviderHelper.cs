#if !NET40
using System.Net.Http;
#endif

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Helper for create services in generic way
    /// </summary>
    /// <remarks>
    /// It presumes that contract configuration is valid and that required endpoint exists
    /// </remarks>
    /// <typeparam name="TService"></typeparam>
    public class ServiceProviderHelper<TService> : ServiceProviderHelperBase
    {
        /// <summary>
        ///     Gets the instance.
        /// </summary>
        /// <value>
        ///     The instance.
        /// </value>
        public static TService Instance
        {
            get
            {
                if (TestServiceProvider != null)
                {
                    try
                    {
                        return TestServiceProvider.GetService<TService>();
                    }
                    catch (ImplementationNotExistException exception)
                    {
                        Diagnostics.Trace.Write(exception, Diagnostics.TraceLevel.Warning);
                        // Dans le cas où le service demandé n'existe pas (pas enregistré dans l'OTF.ServiceModel, on laisse l'usine trouver lesquels l'utilisateur connecté est autorisé à utiliser)
                    }
                }
                return ServiceProvider.GetService<TService>();
            }
        }
    }
}
