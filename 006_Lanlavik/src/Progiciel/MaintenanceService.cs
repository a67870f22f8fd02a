using Lanlavik.Data;
using Lanlavik.Data.Maintenance;
using Lanlavik.ServiceModel;
using System;

namespace Lanlavik.Progiciel
{
  /// <summary>
  /// Service of the Maintenance table. No class of the back end reads or writes that table
  /// (<see cref="MaintenancePlanning"/> is its data contract only): each operation says so.
  /// </summary>
  public class MaintenanceService : ServiceBase, IMaintenanceService
  {
    public BusinessResult<MaintenancePlanning> GetActiveMaintenance()
    {
      throw new NotSupportedException("No class of the back end reads the maintenance plannings.");
    }

    public BusinessResult UpdateMaintenanceState(Guid maintenancePlanningId, MaintenanceState state)
    {
      throw new NotSupportedException("No class of the back end writes the maintenance plannings.");
    }
  }
}
