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
	}
}
