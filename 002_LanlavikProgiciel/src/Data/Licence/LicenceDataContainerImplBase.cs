namespace Lanlavik.Progiciel.Data.Licence
{
	using Lanlavik.Diagnostics;

	/// <summary>
	/// The default container implementation, selected when EnableFullWrite is false.
	/// </summary>
	internal class LicenceDataContainerImplBase
	{
		/// <summary>
		/// Writes the specified licence.
		/// </summary>
		/// <param name="licence">The licence.</param>
		public virtual void Write(InstalledLicence licence)
		{
		}
	}
}
