using Lanlavik.ServiceModel;

namespace Lanlavik.Progiciel
{
  /// <summary>
  /// Helper to contact <see cref="IMaintenanceService"/>
  /// </summary>
  public class MaintenanceServiceProxy : ServiceProviderHelper<IMaintenanceService>
  {
  }
}
