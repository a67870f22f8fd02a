#pragma warning disable CS0246 // Le nom de type ou d'espace de noms 'MayBeNull' est introuvable (une directive using ou une déclaration d'assembly est peut-être absente)
namespace Lanlavik.Progiciel.Data.Licence
{
	using System;
	using System.IO;
	using Lanlavik.Data;
	using Lanlavik.Diagnostics;
	using Lanlavik.Progiciel.Data.Domain;
	using Lanlavik.Security;
	
	public static class InstalledLicenceProvider
	{
		/// <summary>
		/// Gets the licence for the specified client id and application name.
		/// </summary>
		/// <param name="clientId">The client id.</param>
		/// <param name="domainId">The domain id.</param>
		/// <param name="applicationName">Name of the application.</param>
		/// <param name="getLicenceStreamFunc">The func used to request the licence stream file.</param>
		/// <param name="usedVolumes">The used volumes data.</param>
		/// <param name="br">The business result.</param>
		/// <returns>
		/// The <see cref="InstalledLicence" /> instance corresponding to the specified client id and application name.
		/// </returns>
		/// <exception cref="LicenceFormatException">Licence.Licence.InvalidLicenceFormat</exception>
		public static InstalledLicence GetLicence(string clientId, int domainId, string applicationName, GetLicenceStreamFunc getLicenceStreamFunc, out byte[] usedVolumes, out BusinessResult br)
		{
			br = new BusinessResult();
			string uniqueId;
			bool licenceUpdated;
			BusinessResult br2;
			// _systemDate is static and is overwritten by this call and again by the provider
			// fetch, so SystemDate reflects the last stream fetched.
			Stream licenceStream = getLicenceStreamFunc(clientId, domainId, applicationName, out uniqueId, out _systemDate, out licenceUpdated, out usedVolumes, out br2);
			br.Merge(br2);
			// A null stream returns null, while br still carries the violations merged from the
			// fetch.
			if (licenceStream == null) return null;

			// GetInstalledLicenceFromStream throws LicenceFormatException when the content cannot
			// be read.
			InstalledLicence result = LicenceDataContainer.GetInstalledLicenceFromStream(licenceStream);
			
			// uniqueId must parse as a Guid, and its decoded date must not be null, or this line
			// throws.
			result.DateOfLastUse = DateEncoding.DecodeGuidToDate(new System.Guid(uniqueId)).Value;
			result.Updated = licenceUpdated;

			// The provider licence is fetched only when the provider id differs from the client id
			// by ordinal comparison.
			if (!string.Equals(result.ClientId, result.ProviderClientId, StringComparison.Ordinal))
			{
				byte[] volumesData;
				var providerLicenceStream = getLicenceStreamFunc.Invoke(
						result.ProviderClientId,
						domainId,
						applicationName,
						out uniqueId,
						out _systemDate,
						out licenceUpdated,
						out volumesData,
						out br2);

				// On failure the customer licence is still returned, with no provider licence and
				// with the violation merged into br.
				if (!br2.IsSuccess)
				{
					result.ProviderLicence = null;
					// This assumes the failed result holds at least one violation, and wraps the
					// first message in the provider-not-found text.
					br2.Violations[0].Message = FrameworkResources.Instance.GetString("Licence.Licence.ProviderLicenceNotFound", br2.Violations[0].Message);
					Trace.WriteLine(br2.GetAllViolationMessages(), TraceLevel.Info);
					br.Merge(br2);
					return result;
				}
				br.Merge(br2);
				// The provider's used-volumes data is fetched but not kept on the result.
				result.ProviderLicence = LicenceDataContainer.GetProviderInstalledLicenceFromStream(providerLicenceStream);
				result.ProviderLicence.DateOfLastUse = DateEncoding.DecodeGuidToDate(new System.Guid(uniqueId)).Value;
				result.ProviderLicence.Updated = licenceUpdated;
			}

			return result;
		}

		/// <summary>
		/// This is shared by all callers and threads, and holds the date from the most recent
		/// fetch.
		/// </summary>
		private static DateTime _systemDate;

		public static DateTime SystemDate { get { return _systemDate; } }
	}
}
#pragma warning restore CS0246 // Le nom de type ou d'espace de noms 'MayBeNull' est introuvable (une directive using ou une déclaration d'assembly est peut-être absente)
