using System;
using Lanlavik.Resources;

namespace Lanlavik.Data.Maintenance
{
	/// <summary>
	/// Type global d'une tâche de maintenance.
	/// </summary>
	public enum MaintenanceType
	{
		/// <summary>
		/// Indique une tâche de maintenance de la base de données.
		/// </summary>
		[EnumValueDescription("Database", ResourcesSource.IWResources)]
		Database = 0x00,
		/// <summary>
		/// Indique une tâche de maintenance du logiciel.
		/// </summary>
		[EnumValueDescription("Deployment", ResourcesSource.IWResources)]
		Deployment = 0x01
	}
}
