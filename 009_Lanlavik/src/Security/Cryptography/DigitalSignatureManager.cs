/*
 * Sends signing and analysis of documents to IDigitalSignatureProvider instances kept in a list.
 * The static factory properties build managers preloaded with a PDF provider, Office and XPS
 * providers, or all four; callers can also add or clear providers. Signing goes from a list of
 * paths to one path to an open read-write stream. The stream overload checks the context, reloads
 * the certificate from its identity, may replace the private key with an AES-capable CSP copy, and
 * passes a DigitalSignatureProviderContext to the first provider that accepts the stream. Analysis
 * follows the same file-to-stream path and provider choice, and CertificateExceptions are tagged
 * with the file being processed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;

using Lanlavik.Security.Cryptography.Providers;
using Lanlavik.IO;
using System.IO;

namespace Lanlavik.Security.Cryptography
{
	/// <summary>
	/// Manages all operations for digital signature
	/// </summary>
	public class DigitalSignatureManager
	{
		#region Constructeur(s) âpon statique

		/// <summary>
		/// Initializes a new instance of the <see cref="DigitalSignatureManager"/> class.
		/// </summary>
		public DigitalSignatureManager()
		{
			// The list is created here so the Add and Clear methods can use the field without a
			// null check.
			this._operableProviders = new List<Providers.IDigitalSignatureProvider>();
		}

		#endregion

		#region Propriétés static

		/// <summary>
		/// Create an instance for pdf document type
		/// </summary>
		public static DigitalSignatureManager CreateInstanceForPdf
		{
			// Each read builds a new manager, so callers never share provider lists.
			get
			{
				var src = new DigitalSignatureManager();
				var itemPdf = new PdfDigitalSignatureProvider();
				src.AddProvider(itemPdf);
				return src;
			}
		}

		/// <summary>
		/// Gets the instance for office.
		/// </summary>
		internal static DigitalSignatureManager CreateInstanceForOffice
		{
			get
			{
				var src = new DigitalSignatureManager();
				var itemPdf = new OfficeDigitalSignatureProvider();
				var itemXps = new XpsDigitalSignatureProvider();
				// Providers are asked in the order they were added, so the Office provider is
				// tried before the XPS one.
				src.AddProvider(itemPdf);
				src.AddProvider(itemXps);
				return src;
			}
		}

		/// <summary>
		/// Gets the instance for office, xps, pdf and xml.
		/// </summary>
		/// <value>
		/// The instance for office, xps, pdf and xml.
		/// </value>
		internal static DigitalSignatureManager CreateInstanceForAll
		{
			get
			{
				var src = new DigitalSignatureManager();
				var itemOffice = new OfficeDigitalSignatureProvider();
				var itemXps = new XpsDigitalSignatureProvider();
				var itemPdf = new PdfDigitalSignatureProvider();
				var itemXml = new XmlDigitalSignatureProvider();
				// The order is Office, XPS, PDF, XML; when more than one provider accepts a
				// stream, the earlier one wins.
				src.AddProvider(itemOffice);
				src.AddProvider(itemXps);
				src.AddProvider(itemPdf);
				src.AddProvider(itemXml);
				return src;
			}
		}

		#endregion

		#region Propriétés

		private List<IDigitalSignatureProvider> _operableProviders = null;

		/// <summary>
		/// Gets the operable providers.
		/// </summary>
		public ReadOnlyCollection<IDigitalSignatureProvider> OperableProviders
		{
			get
			{
				if (this._operableProviders == null)
				{
					this._operableProviders = new List<IDigitalSignatureProvider>();
				}
				// The wrapper is read-only but views the live list, so providers added later show
				// through it.
				return new ReadOnlyCollection<IDigitalSignatureProvider>(this._operableProviders);
			}
		}

		#endregion

		#region Méthodes publics

		/// <summary>
		/// Adds the provider.
		/// </summary>
		/// <param name="operableProvider">The operable provider.</param>
		public void AddProvider(IDigitalSignatureProvider operableProvider)
		{
			// Null is accepted here; GetProvider skips null entries.
			this._operableProviders.Add(operableProvider);
		}

		/// <summary>
		/// Adds the providers.
		/// </summary>
		/// <param name="operableProviders">The operable providers.</param>
		public void AddProviders(IEnumerable<IDigitalSignatureProvider> operableProviders)
		{
			this._operableProviders.AddRange(operableProviders);
		}

		/// <summary>
		/// Clears the providers.
		/// </summary>
		public void ClearProviders()
		{
			this._operableProviders.Clear();
		}

		#endregion

		#region Signature

		/// <summary>
		/// Signs the file in path with entries.
		/// </summary>
		/// <param name="filesPathToSign">The files in path.</param>
		/// <param name="digitalSignatureContext">The certificate informations.</param>
		/// <exception cref="ArgumentNullException">
		/// Argument filesPathToSign is null
		/// <para>or</para>
		/// Error during treatment
		/// </exception>
		/// <exception cref="CertificateException">Error during signature</exception>
		/// <exception cref="CertificateNoStoreException">No store found</exception>
		public void Sign(IEnumerable<string> filesPathToSign, DigitalSignatureContext digitalSignatureContext)
		{
			if (filesPathToSign == null)
				throw new ArgumentNullException("filesPathToSign", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutFile"));

			// Tracks the path in progress so the exception can name it; files signed before the
			// failing one stay signed, and the loop stops at the first failure.
			string currentFilePath = null;
			try
			{
				foreach (var item in filesPathToSign)
				{
					currentFilePath = item;
					this.Sign(item, digitalSignatureContext);
				}
			}
			catch (CertificateException ex)
			{
				// Tags the exception in place, and the bare throw keeps the stack; this can
				// replace the full FileStream name set deeper down with the path exactly as it was
				// given.
				CompleteException(ex, currentFilePath);
				throw;
			}
		}

		/// <summary>
		/// Signs the file in path with entries.
		/// </summary>
		/// <param name="filePathToSign">The file in path.</param>
		/// <param name="digitalSignatureContext">The certificate informations.</param>
		/// <exception cref="ArgumentNullException">Argument filePathToSign is null</exception>
		/// <exception cref="CertificateException">Error during signature</exception>
		/// <exception cref="CertificateNoStoreException">No store found</exception>
		public void Sign(string filePathToSign, DigitalSignatureContext digitalSignatureContext)
		{
			// A missing file is also reported as ArgumentNullException, not as a file-not-found
			// error.
			if (string.IsNullOrEmpty(filePathToSign) ||
				!File.Exists(filePathToSign))
				throw new ArgumentNullException("filePathToSign", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutFile"));

			// Opened read-write because the provider writes the signature into the same stream;
			// the file is closed when signing ends or fails.
			using (FileStream stream = new FileStream(filePathToSign, FileMode.Open, FileAccess.ReadWrite))
			{
				this.Sign(stream, digitalSignatureContext);
			}
		}

		/// <summary>
		/// Signs the file with the entries.
		/// </summary>
		/// <param name="streamToSign">The stream to sign.</param>
		/// <param name="digitalSignatureContext">The certificate informations.</param>
		/// <exception cref="CertificateException">Error during signature</exception>
		/// <exception cref="CertificateNoStoreException">No store found</exception>
		/// <exception cref="ArgumentNullException">streamToSign</exception>
		public void Sign(Stream streamToSign, DigitalSignatureContext digitalSignatureContext)
		{
			if (streamToSign == null)
				throw new ArgumentNullException("streamToSign", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutStream"));

			if (digitalSignatureContext == null)
				throw new ArgumentNullException("digitalSignatureContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutContext"));

			if (digitalSignatureContext.CertificateInformation == null ||
				digitalSignatureContext.DigitalSignatureContent == null)
				throw new ArgumentNullException("digitalSignatureContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithBadContext"));

			string missingValue = null;
			// Validates the identity the caller supplied before any certificate lookup;
			// missingValue names the absent field in the message.
			if (!CertificateIdentityHelper.Control(digitalSignatureContext.CertificateInformation.Identity, ref missingValue))
				throw new ArgumentNullException("digitalSignatureContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithBadContext", missingValue));

			// LoadCertificate requires exactly one match, and the information it loads replaces
			// the caller's in the context, so the caller's context object afterwards holds the
			// resolved certificate.
			CertificateInformation certInfos = CertificateInformationHelper.LoadCertificate(digitalSignatureContext.CertificateInformation.Identity);
			CertificateHelper.ControlAllForSign(certInfos);

			digitalSignatureContext.CertificateInformation = certInfos;
			// A signing reason is mandatory and is checked only after the certificate has been
			// loaded and checked.
			if (string.IsNullOrEmpty(digitalSignatureContext.DigitalSignatureContent.Reason))
				throw new ArgumentNullException("digitalSignatureContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithBadContext", "Reason"));

			// May change AlgorithmId in the caller's content to Sha1, and returns the key that the
			// provider should prefer.
			AsymmetricAlgorithm nonFIPSAlgorithm = UpdateHashAlgorithm(digitalSignatureContext);

			try
			{
				// Seeking is required because the stream is rewound before the provider signs.
				if (!streamToSign.CanRead || !streamToSign.CanWrite || !streamToSign.CanSeek)
					throw new CertificateException("IO.Security.Certificate.NoSignOfStreamUnchangeable");

				var contextForProvider = new DigitalSignatureProviderContext(streamToSign)
				{
					CertificateInformation = digitalSignatureContext.CertificateInformation,
					PreferedAsymmetricAlgorithm = nonFIPSAlgorithm,
					DigitalSignatureContent = digitalSignatureContext.DigitalSignatureContent
				};

				IDigitalSignatureProvider provider = null;
				try
				{
					// First throws InvalidOperationException when no provider accepts the stream,
					// and that is turned into a CertificateException.
					provider = this.GetProvider(contextForProvider).First();
				}
				catch (InvalidOperationException)
				{
					throw new CertificateException("IO.Security.Certificate.NoAnalyseWithoutProvider");
				}
				if (provider == null)
					throw new CertificateException("IO.Security.Certificate.NoSignWithoutProvider");

				// Rewinds so the provider starts at offset zero, whatever position the probing or
				// the caller left.
				streamToSign.Seek(0, SeekOrigin.Begin);
				provider.Sign(contextForProvider);
			}
			catch (CertificateException ex)
			{
				CompleteException(ex, streamToSign);
				throw;
			}
			catch (Exception ex)
			{
				// Any non-certificate failure is wrapped with the sign error key, and the original
				// is kept as the inner exception.
				CertificateException newEx = new CertificateException("IO.Security.Certificate.SignStoppedByError", ex);
				CompleteException(newEx, streamToSign);
				throw newEx;
			}
		}


		#endregion

		#region Analyse

		/// <summary>
		/// Gets the description of file.
		/// </summary>
		/// <param name="filePathToAnalyse">The file path to analyse.</param>
		/// <returns>
		/// The description of file informations
		/// </returns>
		/// <exception cref="ArgumentNullException">Argument filePathToAnalyse should be not null</exception>
		public FileDescriptions GetFileDescriptions(string filePathToAnalyse)
		{
			if (string.IsNullOrEmpty(filePathToAnalyse) ||
				!File.Exists(filePathToAnalyse))
				throw new ArgumentNullException("filePathToAnalyse", CertificateException.GetMessage("IO.Security.Certificate.NoAnalyseWithoutFile"));

			FileDescriptions returnDescription = null;
			// Analysis only reads, so the file is opened read-only and can be analysed even when
			// it cannot be signed.
			using (FileStream stream = new FileStream(filePathToAnalyse, FileMode.Open, FileAccess.Read))
			{
				returnDescription = this.GetFileDescriptions(stream);
			}
			return returnDescription;
		}

		/// <summary>
		/// Gets the description of file.
		/// </summary>
		/// <param name="streamToAnalyse">The stream to analyse.</param>
		/// <returns>The description informations</returns>
		/// <exception cref="ArgumentNullException">Argument stream should be not null</exception>
		public FileDescriptions GetFileDescriptions(Stream streamToAnalyse)
		{
			if (streamToAnalyse == null)
				throw new ArgumentNullException("streamToAnalyse", CertificateException.GetMessage("IO.Security.Certificate.NoAnalyseWithoutStream"));

			DigitalSignatureProviderContext contextForProvider = new DigitalSignatureProviderContext(streamToAnalyse);

			IDigitalSignatureProvider provider = null;
			try
			{
				// Only the first accepting provider is used; later providers are never probed
				// because GetProvider is lazy.
				provider = this.GetProvider(contextForProvider).First();
			}
			catch (InvalidOperationException)
			{
				throw new CertificateException("IO.Security.Certificate.NoAnalyseWithoutProvider");
			}
			if (provider == null)
				throw new CertificateException("IO.Security.Certificate.NoAnalyseWithoutProvider");

			FileDescriptions returnDescription = provider.GetFileDescriptions(contextForProvider);
			// The content type is taken from the provider context once the provider has run and is
			// copied onto the description.
			returnDescription.ContentType = contextForProvider.ContentType;

			return returnDescription;
		}

		#endregion

		#region Privées

		/// <summary>
		/// Yields lazily in list order and skips null entries and providers whose
		/// IsStreamOperableOnProvider returns false.
		/// </summary>
		private IEnumerable<IDigitalSignatureProvider> GetProvider(DigitalSignatureProviderContext contextForProvider)
		{
			foreach (var itemProvider in this.OperableProviders)
			{
				if (itemProvider != null &&
					itemProvider.IsStreamOperableOnProvider(contextForProvider))
					yield return itemProvider;
			}
		}

		/// <summary>
		/// Returns the certificate's private key unless an RSA key in a CSP other than type 24 or
		/// the named enhanced provider must sign with something other than Sha1. In that case a
		/// non-exportable key forces AlgorithmId to Sha1 and keeps the original key, while an
		/// exportable key is copied into a type-24 provider that is returned instead. A null
		/// AlgorithmId also differs from Sha1, so it takes this path.
		/// </summary>
		private static AsymmetricAlgorithm UpdateHashAlgorithm(DigitalSignatureContext digitalSignatureContext)
		{
			AsymmetricAlgorithm asymmetricAlgorithm = digitalSignatureContext.CertificateInformation.CertificateInstance.PrivateKey;

			// sélection du bon algorithme asymétrique (selon qu'il est CSP ou non et exportable ou non
			// il peut y avoir certaine limitation au niveau des algorithmes de hashage si RSACryptoServiceProvider n'est pas CSP
			RSACryptoServiceProvider rsaCryptoServiceProvider = digitalSignatureContext.CertificateInformation.CertificateInstance.PrivateKey as RSACryptoServiceProvider;
			if (rsaCryptoServiceProvider != null)
			{
				// Example: a 512-bit key with Sha384 or Sha512 is rejected outright, while Sha256
				// or a null AlgorithmId goes on to the checks below.
				if (rsaCryptoServiceProvider.KeySize == 512 &&
					digitalSignatureContext.DigitalSignatureContent.AlgorithmId != null &&
					(digitalSignatureContext.DigitalSignatureContent.AlgorithmId == Cryptography.AlgorithmId.Sha384 ||
					digitalSignatureContext.DigitalSignatureContent.AlgorithmId == Cryptography.AlgorithmId.Sha512))
				{
					throw new CertificateException("IO.Security.Certificate.noSignWithCertificateKeySize512AndSHAUpTo256");
				}

				if (rsaCryptoServiceProvider.CspKeyContainerInfo.ProviderType != 24 &&
					!string.Equals(rsaCryptoServiceProvider.CspKeyContainerInfo.ProviderName, "Microsoft Enhanced RSA and AES Cryptographic Provider", StringComparison.InvariantCultureIgnoreCase) &&
					digitalSignatureContext.DigitalSignatureContent.AlgorithmId != Cryptography.AlgorithmId.Sha1)
				{
					try
					{
						if (!rsaCryptoServiceProvider.CspKeyContainerInfo.Exportable)
						{
							digitalSignatureContext.DigitalSignatureContent.AlgorithmId = Cryptography.AlgorithmId.Sha1;
						}
						else
						{
							CspParameters cspParameter = new CspParameters()
							{
								KeyNumber = (int)rsaCryptoServiceProvider.CspKeyContainerInfo.KeyNumber,
								ProviderType = 24,//PROV_RSA_AES
								KeyContainerName = rsaCryptoServiceProvider.CspKeyContainerInfo.KeyContainerName
							};
							// The new provider uses the same container name, key number and key
							// size, and then imports the full private parameters exported from the
							// old key.
							RSACryptoServiceProvider nonFIPSAlgorithm = new RSACryptoServiceProvider(rsaCryptoServiceProvider.KeySize, cspParameter);
							RSAParameters oldKeyInfo = rsaCryptoServiceProvider.ExportParameters(true);
							nonFIPSAlgorithm.ImportParameters(oldKeyInfo);

							asymmetricAlgorithm = nonFIPSAlgorithm;
						}
					}
					catch (CryptographicException)
					{
						// If the export or the import fails, the original key is kept and signing
						// falls back to Sha1.
						digitalSignatureContext.DigitalSignatureContent.AlgorithmId = Cryptography.AlgorithmId.Sha1;
					}
				}
			}
			return asymmetricAlgorithm;
		}

		/// <summary>
		/// Overwrites CurrentFilePath unless it already equals the given path, ignoring case; a
		/// null exception or an empty path leaves everything unchanged.
		/// </summary>
		private static void CompleteException(CertificateException certificateException, string currentFilePath)
		{
			if (certificateException == null ||
				string.IsNullOrEmpty(currentFilePath))
				return;

			if (string.IsNullOrEmpty(certificateException.CurrentFilePath) ||
				!currentFilePath.Equals(certificateException.CurrentFilePath, StringComparison.InvariantCultureIgnoreCase))
				certificateException.CurrentFilePath = currentFilePath;
		}

		/// <summary>
		/// Only a FileStream carries a file name, so exceptions raised on other stream types keep
		/// their current path.
		/// </summary>
		private static void CompleteException(CertificateException certificateException, Stream currentStream)
		{
			if (certificateException == null ||
				currentStream == null)
				return;

			FileStream fileStream = currentStream as FileStream;
			if (fileStream == null)
				return;

			if (string.IsNullOrEmpty(certificateException.CurrentFilePath) ||
				!fileStream.Name.Equals(certificateException.CurrentFilePath, StringComparison.InvariantCultureIgnoreCase))
				certificateException.CurrentFilePath = fileStream.Name;
		}


		#endregion
	}
}
