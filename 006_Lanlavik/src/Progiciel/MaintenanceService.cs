/*
 * Reads and changes rows of the dbo.Maintenance table. GetActiveMaintenance maps the
 * earliest-planned row whose state is neither Finished nor Aborted to a MaintenancePlanning, and
 * UpdateMaintenanceState rewrites the state of one row found by its id. Both methods pass
 * TableSession.Execute the same SQL resource name, a result object and a lambda that runs its
 * command on the session it is given, and they return what Execute returns.
 */
using Lanlavik.Data;
using Lanlavik.Data.Maintenance;
using Lanlavik.Data.SqlClient;
using Lanlavik.ServiceModel;
using System;

namespace Lanlavik.Progiciel
{
  /// <summary>
  /// Service of the Maintenance table (<see cref="MaintenancePlanning"/>, one row each), on the default
  /// connection's database.
  /// </summary>
  public class MaintenanceService : ServiceBase, IMaintenanceService
  {
    private const string _resMaintenanceTable = "Lanlavik.Progiciel.Ressources.Maintenance.sql";

    /// <summary>
    /// The planning to show is the first, by planned begin, that is neither finished nor aborted; without
    /// one, the value is null.
    /// </summary>
    public BusinessResult<MaintenancePlanning> GetActiveMaintenance()
    {
      var br = new BusinessResult<MaintenancePlanning>();
      return TableSession.Execute(_resMaintenanceTable, br, session =>
      {
        // TOP 1 with ORDER BY PlannedBegin keeps only the open row that begins first; with no open
        // row the reader is empty and br.Value stays null.
        using (DataAccessCommand command = session.CreateSqlCommand("SELECT TOP 1 [Id], [State], [PlannedBegin], [PlannedEnd], [PlannedDuration], [Type] FROM [dbo].[Maintenance] WHERE [State] NOT IN (@finished, @aborted) ORDER BY [PlannedBegin]"))
        {
          // States are stored as int values, so the enum is cast both when filtering here and when
          // reading back below.
          command.SetParam("finished", (int)MaintenanceState.Finished);
          command.SetParam("aborted", (int)MaintenanceState.Aborted);
          using (DataAccessReaderResult reader = command.ExecuteReader())
          {
            if (reader.Read())
            {
              br.Value = new MaintenancePlanning
              {
                Id = reader.GetGuidValue("Id"),
                State = (MaintenanceState)reader.GetValue<int>("State"),
                PlannedBegin = reader.GetValue<DateTime>("PlannedBegin"),
                PlannedEnd = reader.GetValue<DateTime>("PlannedEnd"),
                PlannedDuration = reader.GetValue<int>("PlannedDuration"),
                Type = (MaintenanceType)reader.GetValue<int>("Type"),
              };
            }
          }
        }
      });
    }

    public BusinessResult UpdateMaintenanceState(Guid maintenancePlanningId, MaintenanceState state)
    {
      return TableSession.Execute(_resMaintenanceTable, new BusinessResult(), session =>
      {
        // An id that matches no row updates nothing, and the affected-row count from
        // ExecuteNonQuery is not checked.
        using (DataAccessCommand command = session.CreateSqlCommand("UPDATE [dbo].[Maintenance] SET [State] = @state WHERE [Id] = @id"))
        {
          command.SetParam("state", (int)state);
          command.SetParam("id", maintenancePlanningId);
          command.ExecuteNonQuery();
        }
      });
    }
  }
}
