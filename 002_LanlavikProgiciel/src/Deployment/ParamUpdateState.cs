using Lanlavik.Data.Deployment;

namespace Lanlavik.Progiciel.Deployment
{
	/// <summary>
	/// Fournit le paramétrage de l'état de suivi d'une mise à jour.
	/// </summary>
	public class ParamUpdateState
	{
        /// <summary>
        /// Description du package.
        /// </summary>
        public SetupDescriptionInfo ParamPackageDescription { get; set; }

		/// <summary>
		/// Holds the text of the last error reported while tracking this update.
		/// </summary>
		public string LastError { get; set; }

		/// <summary>
		/// Current state of the installation being tracked.
		/// </summary>
		public ControllableUpdateState InstallState { get; set; }
	}
}
