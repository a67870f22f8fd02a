/*
 * Exposes the deployment rights as Function objects that are created lazily. Each getter builds
 * its Function on first access through FunctionHelper.CreateFunction, passing the matching
 * right-name string, a French label and RightType.RightManagement, and then returns that cached
 * instance on every later call.
 */
using System;
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Data.Deployment
{
    /// <summary>
    /// Action de deploiement
    /// </summary>
    public static class DeploymentFunctions
	{
		public static string RightDeploymentSettings = "RightDeploymentSettings";
		public static readonly string RightUpdateManagementCenter = "RightUpdateManagementCenter";

		private static Function _deploymentSettingsFunction;
		public static Function DeploymentSettingsFunction
		{
			get
			{
				if (_deploymentSettingsFunction == null)
				{
					// The right name is read at this moment, so the Function keeps whatever value
					// RightDeploymentSettings holds when this getter is first called.
					_deploymentSettingsFunction = FunctionHelper.CreateFunction(RightDeploymentSettings, "Paramétrage des mises à jour de l'application", RightType.RightManagement);
				}

				return _deploymentSettingsFunction;
			}
		}

				
		private static Function _updateManagementCenterFunction;
		public static Function UpdateManagementCenterFunction
		{
			get
			{
				if (_updateManagementCenterFunction == null)
				{
					_updateManagementCenterFunction = FunctionHelper.CreateFunction(RightUpdateManagementCenter, "Suivi des mises à jour de l'application", RightType.RightManagement);
				}

				return _updateManagementCenterFunction;
			}
		}
	}
}
