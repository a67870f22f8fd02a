using Lanlavik.ServiceModel;

namespace Lanlavik.Messaging
{
    /// <summary>
    /// Méthode proxy pour accéder au service IsafilNet_V2Soap
    /// </summary>
    public class IsafilNet_V2SoapServiceProxy : ServiceProviderHelper<IsafilNet_V2Soap>
    {

    }
}
