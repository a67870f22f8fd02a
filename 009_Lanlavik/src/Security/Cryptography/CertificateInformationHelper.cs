/*
 * Builds CertificateInformation records from X509 certificates and finds certificates that match a
 * CertificateIdentity. LoadCertificates first checks the identity with
 * CertificateIdentityHelper.ControlMask. It then takes candidates from a file or a certificate
 * store, as TypeStore selects, and narrows them by serial number plus issuer, issuer alone, serial
 * number alone or thumbprint, in that order of preference. LoadCertificate wraps it and requires
 * exactly one match. The list and collection overloads repeat the single-item work for each
 * element, and when ignoreError is set they trace ArgumentException and CertificateException and
 * carry on instead of rethrowing. Filter narrows an existing information collection with
 * X509Certificate2Collection.Find.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Lanlavik.Diagnostics;
using Lanlavik.Security.Cryptography;


using Lanlavik.IO;

namespace Lanlavik.Security.Cryptography
{
	/// <summary>
	/// A helper for <seealso cref="CertificateInformation">certificate informations</seealso>.
	/// </summary>
	public static class CertificateInformationHelper
	{
		/// <summary>
		/// Completes the caller's identity in place with issuer, serial number, local machine name
		/// and thumbprint, so the object passed in is changed; the collection overload passes a
		/// clone for this reason.
		/// </summary>
		internal static CertificateInformation CreateInformation(CertificateIdentity certificateIdentity, X509Certificate2 certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate", CertificateException.GetMessage("IO.Security.Certificate.NoInfosReturnedWithoutCertificate"));

			// complete identity
			certificateIdentity.Issuer = certificate.Issuer;
			certificateIdentity.SerialNumber = certificate.SerialNumber;
			// This is the name of the machine running the code, not something read from the
			// certificate.
			certificateIdentity.MachineName = Environment.MachineName;
			certificateIdentity.Thumbprint = certificate.Thumbprint;

			string missingValue = string.Empty;
			// Control runs after the identity has been completed, so it checks the merged values;
			// missingValue receives the name that goes into the error message.
			if (!CertificateIdentityHelper.Control(certificateIdentity, ref missingValue))
			{
				throw new CertificateException(CertificateException.GetMessage("IO.Security.Certificate.CertificateIdentityNotComplet", missingValue));
			}

			CertificateInformation informations = new CertificateInformation(certificateIdentity);
			informations.CertificateInstance = certificate;

			// SignatureAlgorithm.Value is the OID string of the certificate's signature algorithm,
			// stored here as the algorithm name.
			informations.AsymmetricAlgorithmName = certificate.SignatureAlgorithm.Value;
			informations.FriendlyName = certificate.FriendlyName;
			informations.HasPrivateKey = certificate.HasPrivateKey;

			DateTime sysNow = DateTime.Now;
			// Both bounds are exclusive and use local time, so a certificate counts as invalid at
			// exactly NotBefore or NotAfter.
			informations.IsValid = certificate.NotBefore < sysNow && sysNow < certificate.NotAfter;
			// Verify checks the chain with the default policy, separately from the date check
			// above, so IsValid and IsValidTreeAC can disagree.
			informations.IsValidTreeAC = certificate.Verify();
			informations.Roles = CertificateExtensionHelper.GetRoles(certificate);

			informations.NotValidBefore = certificate.NotBefore;
			informations.NotValidAfter = certificate.NotAfter;
			informations.Subject = certificate.Subject;

			informations.SubjectKeyIdentifier = CertificateExtensionHelper.GetSubjectKeyIdentifier(certificate);
			return informations;
		}

		/// <summary>
		/// Creates the information.
		/// </summary>
		/// <param name="certificateIdentity">The certificate identity.</param>
		/// <param name="certificates">The certificates.</param>
		/// <returns></returns>
		public static CertificateInformationCollection CreateInformation(CertificateIdentity certificateIdentity, X509Certificate2Collection certificates)
		{
			// ignoreError is false here, so the first failing certificate aborts the whole call.
			return CreateInformation(certificateIdentity, certificates, false);
		}

		/// <summary>
		/// Creates the information.
		/// </summary>
		/// <param name="certificateIdentity">The certificate identity.</param>
		/// <param name="certificates">The certificates.</param>
		/// <param name="ignoreError">if set to <c>true</c> [ignore error].</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">certificateIdentity;NoInfosReturnedWithoutCertificate</exception>
		/// <exception cref="ArgumentException">Contains An Invalid Character</exception>
		/// <exception cref="CertificateException">Error during generate cert information</exception>
		public static CertificateInformationCollection CreateInformation(CertificateIdentity certificateIdentity, X509Certificate2Collection certificates, bool ignoreError)
		{
			if (certificateIdentity == null)
				throw new ArgumentNullException("certificateIdentity", CertificateException.GetMessage("IO.Security.Certificate.NoInfosReturnedWithoutCertificate"));

			if (certificates == null)
				throw new ArgumentNullException("certificates", CertificateException.GetMessage("IO.Security.Certificate.NoInfosReturnedWithoutCertificate"));

			CertificateInformationCollection src = new CertificateInformationCollection();
			// Null entries are skipped silently and produce no item.
			foreach (var cert in certificates)
			{
				if (cert == null)
					continue;

				CertificateIdentity newCertIdentity = null;
				try
				{
					// Each certificate fills its own copy of the template identity; without the
					// clone, every result would share and overwrite one identity.
					newCertIdentity = CertificateIdentityHelper.Clone(certificateIdentity);

					CertificateInformation infos = CreateInformation(newCertIdentity, cert);
					if (infos != null)
					{
						src.Add(infos);
					}
				}
				catch (ArgumentException ex)
				{
					// A bare throw keeps the original stack; with ignoreError the failing
					// certificate is traced and left out, so the result can be shorter than the
					// input.
					if (!ignoreError)
						throw;
					Trace.Write(ex);
				}
				catch (CertificateException ex)
				{
					if (!ignoreError)
						throw;
					Trace.Write(ex);
				}
			}

			// Never null; it is empty when every certificate was skipped or failed.
			return src;
		}

		/// <summary>
		/// Loads the certificate.
		/// </summary>
		/// <param name="certificateIdentity">The certificate identity.</param>
		/// <returns>A certificate information</returns>
		/// <exception cref="ArgumentNullException">certificateIdentity;An error occurred during treatment</exception>
		/// <exception cref="ArgumentException">Contains An Invalid Character</exception>
		/// <exception cref="CertificateException">Error during load certificate</exception>
		public static CertificateInformation LoadCertificate(CertificateIdentity certificateIdentity)
		{
			if (certificateIdentity == null)
				throw new ArgumentNullException("certificateIdentity", CertificateException.GetMessage("IO.Security.Certificate.NoInfosReturnedWithoutCertificate"));

			string missingValue = string.Empty;
			// ControlMask is used instead of Control because a lookup identity does not need every
			// field that a full identity needs.
			if (!CertificateIdentityHelper.ControlMask(certificateIdentity, ref missingValue))
			{
				throw new CertificateException(CertificateException.GetMessage("IO.Security.Certificate.CertificateIdentityNotComplet", missingValue));
			}

			CertificateInformationCollection certs = LoadCertificates(certificateIdentity);

			// Null, zero or several matches all fail; for example, an issuer-only identity that
			// matches two certificates throws here.
			if (certs == null || certs.Count != 1)
				throw new CertificateException("IO.Security.Certificate.CertificateNotFoundError");

			return certs[0];
		}

		/// <summary>
		/// Loads the certificates.
		/// </summary>
		/// <param name="certificateIdentity">The certificate identity.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">certificateIdentity;An error occurred during treatment</exception>
		/// <exception cref="ArgumentException">Contains An Invalid Character</exception>
		/// <exception cref="CertificateException">Error during load certificates</exception>
		public static CertificateInformationCollection LoadCertificates(CertificateIdentity certificateIdentity)
		{
			if (certificateIdentity == null)
				throw new ArgumentNullException("certificateIdentity", CertificateException.GetMessage("IO.Security.Certificate.NoInfosReturnedWithoutCertificate"));

			string missingValue = string.Empty;
			if (!CertificateIdentityHelper.ControlMask(certificateIdentity, ref missingValue))
			{
				throw new CertificateException(CertificateException.GetMessage("IO.Security.Certificate.CertificateIdentityNotComplet", missingValue));
			}

			CertificateInformationCollection src = null;
			try
			{
				CertificateInformationCollection found = null;

				// Any other TypeStore value leaves found null, and that null is returned.
				switch (certificateIdentity.TypeStore)
				{
					case CertificateTypeStore.File:
						found = CertificateHelper.LoadCertificate(certificateIdentity.CertificateFilePath, certificateIdentity.CertificateFilePassword);
						break;
					case CertificateTypeStore.CertificateStore:
						found = CertificateHelper.SelectCertificates(certificateIdentity.StoreLocation);
						break;
				}

				if (found != null && found.Count > 0)
				{
					// Serial number together with issuer goes through LocateCertificate and gives
					// at most one item; if nothing is located, src stays null.
					if (!String.IsNullOrEmpty(certificateIdentity.SerialNumber) && !String.IsNullOrEmpty(certificateIdentity.Issuer))
					{
						CertificateInformation foundCertificate = CertificateHelper.LocateCertificate(found, certificateIdentity);
						if (foundCertificate != null)
						{
							src = new CertificateInformationCollection();
							src.Add(foundCertificate);
						}
					}
					else if (!String.IsNullOrEmpty(certificateIdentity.Issuer))// only issuer
					{
						// A non-null but empty Find result gives an empty collection, while a null
						// result leaves src null, so callers must handle both.
						var foundByIssuer = CertificateHelper.SelectCertificates(found, X509FindType.FindByIssuerDistinguishedName, certificateIdentity.Issuer);
						if (foundByIssuer != null)
						{
							src = new CertificateInformationCollection();
							if (foundByIssuer.Count > 0)
							{
								src.AddRange(foundByIssuer);
							}
						}
					}
					else if (!String.IsNullOrEmpty(certificateIdentity.SerialNumber))// only sn
					{
						var foundBySN = CertificateHelper.SelectCertificates(found, X509FindType.FindBySerialNumber, certificateIdentity.SerialNumber);
						if (foundBySN != null)
						{
							src = new CertificateInformationCollection();
							if (foundBySN.Count > 0)
							{
								src.AddRange(foundBySN);
							}
						}
					}
					else if (!String.IsNullOrEmpty(certificateIdentity.Thumbprint))// only tp
					{
						var foundByThumbprint = CertificateHelper.SelectCertificates(found, X509FindType.FindByThumbprint, certificateIdentity.Thumbprint);
						if (foundByThumbprint != null)
						{
							src = new CertificateInformationCollection();
							if (foundByThumbprint.Count > 0)
							{
								src.AddRange(foundByThumbprint);
							}
						}
					}
					else
						src = found;
				}
				else
					src = found;

				// Throws only when serial number, issuer and thumbprint are all set and the result
				// is null or has more than one item; in every other case such a result is returned
				// as it is.
				if ((src == null || src.Count > 1) && (!String.IsNullOrEmpty(certificateIdentity.SerialNumber) && !String.IsNullOrEmpty(certificateIdentity.Issuer)) && !String.IsNullOrEmpty(certificateIdentity.Thumbprint))
					throw new CertificateException("IO.Security.Certificate.CertificateNotFoundError");

			}
			catch (CertificateException)
			{
				// CertificateException passes through unchanged; any other exception, such as one
				// from file or store access, is wrapped with the load error key and kept as the
				// inner exception.
				throw;
			}
			catch (Exception ex)
			{
				throw new CertificateException("IO.Security.Certificate.LoadCertificateError", ex);
			}
			return src;
		}

		/// <summary>
		/// Loads the certificates.
		/// </summary>
		/// <param name="certificateIdentities">The certificate identities.</param>
		/// <returns></returns>
		public static CertificateInformationCollection LoadCertificates(IList<CertificateIdentity> certificateIdentities)
		{
			return LoadCertificates(certificateIdentities, false);
		}

		/// <summary>
		/// Loads the certificates.
		/// </summary>
		/// <param name="certificateIdentities">The certificate identities.</param>
		/// <param name="ignoreError">if set to <c>true</c> [ignore error].</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">certificateIdentity;An error occurred during treatment</exception>
		/// <exception cref="ArgumentException">Contains An Invalid Character</exception>
		/// <exception cref="CertificateException">Error during load certificates</exception>
		public static CertificateInformationCollection LoadCertificates(IList<CertificateIdentity> certificateIdentities, bool ignoreError)
		{
			// Null or empty input returns null, whereas a list whose identities all fail returns
			// an empty collection.
			if (certificateIdentities == null || certificateIdentities.Count <= 0)
				return null;

			CertificateInformationCollection src = new CertificateInformationCollection();

			foreach (var certificateIdentity in certificateIdentities)
			{
				if (certificateIdentity == null)
					continue;
				try
				{
					// Results are appended in list order, and a certificate matched by two
					// identities appears twice.
					CertificateInformationCollection found = LoadCertificates(certificateIdentity);
					if (found != null && found.Count > 0)
					{
						src.AddRange(found);
					}
				}
				catch (ArgumentException ex)
				{
					if (!ignoreError)
						throw;
					Trace.Write(ex);
				}
				catch (CertificateException ex)
				{
					if (!ignoreError)
						throw;
					Trace.Write(ex);
				}
			}

			return src;
		}

		/// <summary>
		/// Filters the specified certificates.
		/// </summary>
		/// <param name="certificates">The certificates.</param>
		/// <param name="typeMatch">The type match.</param>
		/// <param name="valueMatch">The value match.</param>
		/// <returns></returns>
		public static CertificateInformationCollection Filter(CertificateInformationCollection certificates, X509FindType typeMatch, object valueMatch)
		{
			CertificateInformationCollection src = new CertificateInformationCollection();
			if (certificates != null && certificates.Count > 0)
			{
				// validOnly is false, so expired or untrusted certificates match too; matches are
				// mapped back to the original information items by their CertificateInstance,
				// which keeps the source order.
				X509Certificate2Collection certificatesFiltred = certificates.ToCertificates().Find(typeMatch, valueMatch, false);
				if (certificatesFiltred != null && certificatesFiltred.Count > 0)
				{
					foreach (var item in certificates)
					{
						if (certificatesFiltred.Contains(item.CertificateInstance))
						{
							src.Add(item);
						}
					}
				}
			}
			// Null or empty input, or no match, gives an empty collection rather than null.
			return src;
		}

	}
}
