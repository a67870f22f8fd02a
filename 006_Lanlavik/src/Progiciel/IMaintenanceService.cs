using Lanlavik.Data;
using Lanlavik.Data.Maintenance;
using Lanlavik.ServiceModel;
using System;
using System.ServiceModel;

namespace Lanlavik.Progiciel
{
  /// <summary>
  /// Contract of service allowing access to Maintenance table
  /// </summary>
  [ServiceContract]
  [StandardFaults]
  public interface IMaintenanceService
  {
    /// <summary>
    /// Returns an activated maintenance planning to indicate it to users
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    [AnonymousAccess]
    BusinessResult<MaintenancePlanning> GetActiveMaintenance();

    /// <summary>
    /// Update maintenance planning with new state
    /// </summary>
    /// <param name="maintenancePlanningId">Id of a maintenance planning</param>
    /// <param name="state">State</param>
    /// <returns></returns>
    [OperationContract]
    BusinessResult UpdateMaintenanceState(Guid maintenancePlanningId, MaintenanceState state);
  }
}
