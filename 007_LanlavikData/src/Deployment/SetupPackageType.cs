using System;
using Lanlavik.Resources;

namespace Lanlavik.Data.Deployment
{
	/// <summary>
	/// Type de données livrées par un setup.
	/// </summary>
	[EnumDescription("Deployment.SetupPackageType")]
	public enum SetupPackageType
	{
		/// <summary>
		/// Programme.
		/// </summary>
		[EnumValueDescription("Program", ResourcesSource.IWResources)]
		Program = 0,
		/// <summary>
		/// Paramètres.
		/// </summary>
		[EnumValueDescription("Params", ResourcesSource.IWResources)]
		Params = 1,
		/// <summary>
		/// Test.
		/// </summary>
		[EnumValueDescription("Test", ResourcesSource.IWResources)]
		Test = 2,
		/// <summary>
		/// Patch.
		/// </summary>
		[EnumValueDescription("Patch", ResourcesSource.IWResources)]
		Patch = 3,
		/// <summary>
		/// Package portant d'autres packages (correctifs).
		/// </summary>
		[EnumValueDescription("Bundle", ResourcesSource.IWResources)]
		Bundle = 4,
		/// <summary>
		/// Package de mise à jour du service.
		/// </summary>
		[EnumValueDescription("PackageServiceUpdate", ResourcesSource.IWResources)]
		PackageServiceUpdate = 5,
		// Noms donnés aux mêmes valeurs par les services de mise à jour.
		Setup = Program,
		Parameters = Params,
		PackageSetup = Program,
		PackageSetupParams = Params,
		PackageSetupPatch = Patch,
		PatchesCarrier = Bundle,
	}
}
