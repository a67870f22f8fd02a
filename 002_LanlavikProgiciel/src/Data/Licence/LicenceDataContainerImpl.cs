namespace Lanlavik.Progiciel.Data.Licence
{
	using Lanlavik.Diagnostics;

	/// <summary>
	/// Selected when EnableFullWrite is true; it currently only delegates to the base.
	/// </summary>
	internal class LicenceDataContainerImpl : LicenceDataContainerImplBase
	{
		/// <summary>
		/// Writes the specified licence.
		/// </summary>
		/// <param name="licence">The licence.</param>
		public override void Write(InstalledLicence licence)
		{
			base.Write(licence);
		}
	}
}
