using Lanlavik.Resources;

namespace Lanlavik.Data.Maintenance
{
	/// <summary>
	/// Indique l'état d'une maintenance.
	/// </summary>
	// ---------------------------------
	// ! ATTENTION ! "Default" = 0 = entrée de type "non initialisée".
	// ---------------------------------
	[EnumDescription("Maintenance.PlanningMessages")]
	public enum MaintenanceState
	{
		/// <summary>
		/// Indique que la mainetance est terminée mais qu'elle n'est pas valide.
		/// </summary>
		[EnumValueDescription("Aborted", ResourcesSource.IWResources)]
		Aborted = 0x01,
		/// <summary>
		/// Indique que la maintenance ne possède pas d'états.
		/// </summary>
		[EnumValueDescription("Default", ResourcesSource.IWResources)]
		Default = 0x00,
		/// <summary>
		/// Indique que la maintenance est terminée et valide.
		/// </summary>
		[EnumValueDescription("Finished", ResourcesSource.IWResources)]
		Finished = 0x02,
		/// <summary>
		/// Indique que les composants se sont mis dans l'attente de la maintenance.
		/// </summary>
		[EnumValueDescription("Idle", ResourcesSource.IWResources)]
		Idle = 0x03
	}
}
