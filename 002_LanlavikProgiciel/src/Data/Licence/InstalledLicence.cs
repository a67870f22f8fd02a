#pragma warning disable CS0246 // Le nom de type ou d'espace de noms 'MayBeNull' est introuvable (une directive using ou une déclaration d'assembly est peut-être absente)
namespace Lanlavik.Progiciel.Data.Licence
{
	using System;
	using System.Linq;
	using Lanlavik;
	using Lanlavik.Data;
	using Lanlavik.Diagnostics;
	using Lanlavik.Security;
	using Lanlavik.Progiciel.Data.Licence.CheckValidity;
	using Lanlavik.Progiciel.Data.Licence.CheckVolumes;
	using Lanlavik.Progiciel.Data.Licence.InternalProtection;
	using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;
	using Lanlavik.Progiciel.Data.Domain;

	
	/// <summary>
	/// Holds the decoded content of a licence file; most setters are internal so that only the
	/// reader and writer fill them.
	/// </summary>
	public abstract class InstalledLicenceBase
	{
		public abstract bool IsProviderLicence { get; }

		/// <summary>
		///                         The validity of this licence. See <see cref="LicenceValidity" /> for the possible values.
		///                         </summary>
		private LicenceValidity _validity = LicenceValidity.None;

		///<summary>
		///                         The modules.
		///                         </summary>
		private readonly ModuleCollection _modules = new ModuleCollection();

		///<summary>
		///                         The activities.
		///                         </summary>
		private readonly ActivityCollection _activities = new ActivityCollection();

		///<summary>
		///                         The volumes.
		///                         </summary>
		private readonly VolumeCollection _volumes = new VolumeCollection();

		///<summary>
		///                         Initializes a new instance of the <see cref="InstalledLicenceBase" /> class.
		///                         </summary>
		public InstalledLicenceBase()
		{
			// String fields start empty rather than null, so the writer can store them without a
			// null check.
			ClientKind = ClientKind.Lanlavik;
			MaxAuthorizedVersion = string.Empty;
			LockingReason = string.Empty;
			AcceptedTermsOfUse = false;
			IsSecondaryLicence = false;
			Language = string.Empty;
            Product = string.Empty;
        }

		///<summary>
		///                         Determines whether the instance is signed.
		///                         </summary>
		///<returns>
		///                         true if this instance is signed; otherwise, false.
		///                         </returns>
		internal bool IsSigned()
		{
            return false;
        }
        /// <summary>
        /// Gets a value indicating whether this instance is internal licence.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is internal licence; otherwise, <c>false</c>.
        /// </value>
        public bool IsInternalLicence { get; internal set; }

		///<summary>
		///                         Gets the validity.
		///                         </summary>
		///<value>
		///                         The validity.
		///                         </value>
		public LicenceValidity Validity
		{
			get { return _validity; }
			internal set { _validity = value; }
		}

		///<summary>
		///                         Determines whether the specified licence has volume.
		///                         </summary>
		///<returns>
		///                         true if the specified licence [has pay as you go volume]; otherwise, false.
		///                         </returns>
		public bool HasPayAsYouGoVolumes()
		{
			// A volume value of -1 marks a pay-as-you-go volume, not a fixed quantity.
			return Volumes.Any(volume => volume.Value == -1);
		}

		///<summary>
		///                         Gets a value indicating whether this instance is demo.
		///                         </summary>
		///<value>
		///                         true if this instance is demo; otherwise, false.
		///                         </value>
		public bool IsDemo { get; internal set; }

		///<summary>
		///                         Gets the country.
		///                         </summary>
		///<value>
		///                         The country.
		///                         </value>
		public string Country { get; internal set; }

		///<summary>
		///                         Gets the language.
		///                         </summary>
		///<value>
		///                         The language.
		///                         </value>
		public string Language { get; internal set; }

		///<summary>
		///                         Gets the Product.
		///                         </summary>
		///<value>
		///                         The product.
		///                         </value>
		public string Product { get; internal set; }

		///<summary>
		///                         Gets the licence id.
		///                         </summary>
		///<value>
		///                         The licence id.
		///                         </value>
		public string LicenceId { get; internal set; }

		///<summary>
		///                         Gets the principal modules.
		///                         </summary>
		///<value>
		///                         The principal modules.
		///                         </value>
		public ModuleCollection Modules
		{
			get { return _modules; }
		}

		///<summary>
		///                         Gets the name of the application.
		///                         </summary>
		///<value>
		///                         The name of the application.
		///                         </value>
		public string ApplicationName { get; internal set; }

		///<summary>
		///                         Gets the client id.
		///                         </summary>
		///<value>
		///                         The client id.
		///                         </value>
		public string ClientId { get; internal set; }

		///<summary>
		///                         Gets the provider client id.
		///                         </summary>
		///<value>
		///                         The provider client id.
		///                         </value>
		public string ProviderClientId { get; set; }

		///<summary>
		///                         Gets the domain.
		///                         </summary>
		///<value>
		///                         The domain.
		///                         </value>
		public DomainDescription Domain { get; set; }

		///<summary>
		///                         Gets the kind of client. See <see cref="ClientKind" /> for implemented client kinds.
		///                         </summary>
		///<value>
		///                         The kind of client.
		///                         </value>
		public ClientKind ClientKind { get; internal set; }

		///<summary>
		///                         Gets the expiration date.
		///                         </summary>
		///<value>
		///                         The expiration date.
		///                         </value>
		public DateTime? ExpirationDate { get; internal set; }

		///<summary>
		///                         Gets the activities.
		///                         </summary>
		///<value>
		///                         The activities.
		///                         </value>
		public ActivityCollection Activities
		{
			get { return _activities; }
		}

		///<summary>
		///                         Gets or sets a value indicating whether the activation of the licence is required.
		///                         </summary>
		internal bool ActivationRequired { get; set; }

		///<summary>
		///                         Gets or sets the max authorized version.
		///                         </summary>
		internal string MaxAuthorizedVersion { get; set; }

		///<summary>
		///                         Gets a value indicating whether this instance is secondary license.
		///                         </summary>
		///<value>
		///                         true if this instance is secondary license; otherwise, false.
		///                         </value>
		public bool IsSecondaryLicence { get; internal set; }

		///<summary>
		///                         Gets the volumes. See <see cref="Volume" /> class for documentation about volumes.
		///                         </summary>
		///<value>
		///                         The volumes.
		///                         </value>
		public VolumeCollection Volumes
		{
			get { return _volumes; }
		}

		///<summary>
		///                         Gets the last activation.
		///                         </summary>
		///<value>
		///                         The last activation.
		///                         </value>
		public Activation LastActivation { get; internal set; }

		///<summary>
		///                         Gets or sets the activation expiration date.
		///                         </summary>
		internal DateTime? ActivationExpirationDate { get; set; }

		///<summary>
		///                         Gets the locking date.
		///                         </summary>
		///<value>
		///                         The locking date.
		///                         </value>
		public DateTime? LockingDate { get; internal set; }

		///<summary>
		///                         Gets or sets the locking reason.
		///                         </summary>
		internal string LockingReason { get; set; }

		///<summary>
		///                         Gets a value indicating whether the use of terms of use have been accepted.
		///                         </summary>
		public bool AcceptedTermsOfUse { get; internal set; }

		internal DateTime? PeriodicVolumesReportingExpirationDate { get; set; }

		///<summary>
		///                         Gets a value indicating whether this instance was activated.
		///                         </summary>
		///<value>
		///                         true if this instance is activated; otherwise, false.
		///                         </value>
		internal bool IsActivated
		{
			// Activation state is derived only from LastActivation being non-null; there is no
			// separate flag.
			get { return (LastActivation != null); }
		}

		///<summary>
		///                         Gets or sets the date of last use.
		///                         </summary>
		internal DateTime DateOfLastUse { get; set; }

		///<summary>
		///                         Determines whether the version of provider licence stream was newer or not.
		///                         </summary>
		internal bool Updated { get; set; }

		///<summary>
		///                         Gets or sets the volumes usage data.
		///                         </summary>
		internal byte[] UsedVolumesData { get; set; }
	}

	///<summary>
	///                         Represents a provider installed licence.
	///                         </summary>
	public class ProviderInstalledLicence : InstalledLicenceBase
	{
		///<summary>
		///                         Gets a value indicating whether this instance is provider licence.
		///                         </summary>
		///<value>
		///                         true if this instance is provider licence; otherwise, false.
		///                         </value>
		public override bool IsProviderLicence
		{
			get { return true; }
		}
	}

	///<summary>
	///                         Represents an installed license.
	///                         </summary>
	public class InstalledLicence : InstalledLicenceBase
	{
		///<summary>
		///                         Returns a <see cref="String" /> that represents this instance.
		///                         </summary>
		///<returns>
		///                         A <see cref="String" /> that represents this instance.
		///                         </returns>
		public override string ToString()
		{
			// Domain is concatenated through its ToString, and a null Domain yields empty
			// brackets.
			return "InstalledLicence: Domain=[" + Domain + "]";
		}

		///<summary>
		///                         Gets or sets the provider licence.
		///                         </summary>
		public ProviderInstalledLicence ProviderLicence { get; set; }

		///<summary>
		///                         Gets a value indicating whether this instance is provider licence.
		///                         </summary>
		///<value>
		///                         true if this instance is provider licence; otherwise, false.
		///                         </value>
		public override bool IsProviderLicence
		{
			get { return false; }
		}
	}
}
#pragma warning restore CS0246 // Le nom de type ou d'espace de noms 'MayBeNull' est introuvable (une directive using ou une déclaration d'assembly est peut-être absente)
