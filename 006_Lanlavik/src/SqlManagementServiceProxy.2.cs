using System.ServiceModel;
using Lanlavik.ServiceModel;

namespace Lanlavik
{
  /// <summary>
  /// Proxy de contact du service de manipulation de Sql Server
  /// </summary>
  public class SqlManagementServiceProxy : ServiceProviderHelper<ISqlManagementService>
  {
  }
}
