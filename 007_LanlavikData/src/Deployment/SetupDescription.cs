using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using Lanlavik.Platform;
using Lanlavik.Data.Package;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Cette classe contient toutes les informations relative au déploiement d'une nouvelle version.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ContainerRootDescription))]
    [DebuggerDisplay("{GetType().Name} : {PackageDataType} - {Title}}")]
    public class SetupDescription : ContainerRootDescription, ISetupDescription
    {
        #region Public constants
        /// <remarks>
        /// Id de l'information métier <c>Information</c> (Type : <see cref="System.String"/>).
        /// </remarks>
        public static readonly Guid InformationGuid = new Guid("87455e54-9878-aef4-cc14-25263674faaa");
        /// <remarks>
        /// Id de l'information métier <c>OSVersions</c> (Type : <see cref="System.Collections.Generic.ICollection{System.String}"/>).
        /// </remarks>
        public static readonly Guid OSVersionsGuid = new Guid("8fb5752c-0ed1-4b18-9daa-840b1b993708");
        /// <remarks>
        /// Id de l'information métier <c>Title</c> (Type : <see cref="System.String"/>).
        /// </remarks>
        public static readonly Guid TitleGuid = new Guid("50b4c6d1-86c4-4daa-a5fa-b5e527ebe8da");
        /// <remarks>
        /// Id de l'information métier <c>UpdateType</c> (Type : <see cref="Lanlavik.Data.Deployment.SetupUpdateLevel"/>).
        /// </remarks>
        public static readonly Guid UpdateTypeGuid = new Guid("94365cca-3153-41f1-aa35-90d35e8ff9cf");

        /// <remarks>
        /// Id de l'information métier <c>ValidityMinDate</c> (Type : <see cref="System.DateTime"/>).
        /// </remarks>
        public static readonly Guid ValidityMinDateGuid = new Guid("6551e0c3-6960-49e6-87a6-ce5e59e2ecba");
        /// <remarks>
        /// Id de l'information métier <c>ValidityMaxDate</c> (Type : <see cref="System.DateTime"/>).
        /// </remarks>
        public static readonly Guid ValidityMaxDateGuid = new Guid("3f75e167-e1ae-4e8b-a586-7a81bb8644ca");

        /// <remarks>
        /// Id de l'information métier <c>VersionMin</c> (Type : <see cref="System.String"/>).
        /// </remarks>
        public static readonly Guid VersionMinGuid = new Guid("ee9047bd-9984-499c-bdf2-4028113c44b0");
        /// <remarks>
        /// Id de l'information métier <c>VersionMax</c> (Type : <see cref="System.String"/>).
        /// </remarks>
        public static readonly Guid VersionMaxGuid = new Guid("1d88d250-e396-4785-b2ce-8b96cb29a27f");
        /// <remarks>
        /// Id de l'information métier <c>Version</c> (Type : <see cref="System.String"/>). <br/>
        /// <c>{E7665BD4-B736-4BD1-9412-191B452B402B}</c>
        /// </remarks>
        public static readonly Guid VersionGuid = new Guid("E7665BD4-B736-4BD1-9412-191B452B402B");
        /// <remarks>
        /// Id de l'information métier <c>ApplicationName</c> (Type : <see cref="System.String"/>). <br/>
        /// <c>{E4BCD996-9700-40D0-8ED9-D0DCA660380A}</c>
        /// </remarks>
        public static readonly Guid ApplicationNameGuid = new Guid("E4BCD996-9700-40D0-8ED9-D0DCA660380A");
        /// <remarks>
        /// Id de l'information métier <c>FullSetup</c> (Type : <see cref="System.Boolean"/>). <br/>
        /// <c>{9ACB45D5-4EBC-4F14-87C4-80BE2BD91F40}</c>
        /// </remarks>
        public static readonly Guid FullSetupGuid = new Guid("9ACB45D5-4EBC-4F14-87C4-80BE2BD91F40");
        /// <remarks>
        /// Id de l'information métier <c>DataType</c> (Type : <see cref="Lanlavik.Data.Deployment.SetupPackageType"/>).
        /// </remarks>
        public static readonly Guid PackageDataTypeGuid = new Guid("ba02a7cb-e955-43a0-a8a0-d3af6b916b41");
        /// <remarks>
        /// Id de l'information métier <c>Platform</c> (Type : <see cref="Lanlavik.Platform.OSPlatformEnum"/>). <br/>
        /// <c>{34F86E96-D9A5-4E72-90A4-403517DABD08}</c>
        /// </remarks>
        public static readonly Guid PlatformGuid = new Guid("34F86E96-D9A5-4E72-90A4-403517DABD08");
        /// <remarks>
        /// Id de l'information métier <c>IsGenerated</c> (Type : <see cref="System.Boolean"/>).
        /// </remarks>
        public static readonly Guid IsGeneratedGuid = new Guid("0d687b94-fc1f-4c01-84ee-56e62bfe1757");
        #endregion

        #region Private constants
        /// <summary>
        /// Explicit Order and Name values fix the serialized member layout, so changing them breaks
        /// reading packages that already exist.
        /// </summary>
        [DataMember(Order = 16, Name = "PackagesDescriptions")]
        private readonly Collection<SetupDescription> _packagesDescriptions = new Collection<SetupDescription>();

        [DataMember(Order = 17, Name = "Properties")]
        private readonly System.Collections.Generic.Dictionary<string, string> _properties = new Dictionary<string, string>();
        #endregion

        /// <summary>
        /// Kept as a plain field and serialized directly, apart from the business info value that
        /// PrepareDescriptionForCreation builds.
        /// </summary>
        private ICollection<string> _OSVersions;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupDescription"/> class.
        /// </summary>
        public SetupDescription()
        {
            // Deserialization skips this constructor, so after reading, the list comes only from
            // serialized data.
            _OSVersions = new Collection<string>();
            // Same provider id as the ContainerRootProvider registered in SetupPackageHelper.
            IdProvider = new Guid("E423AF7C-FC2D-11d2-B126-00805FC73204");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupDescription"/> class.
        /// </summary>
        /// <param name="description">Description.</param>
        public SetupDescription(ContainerRootDescription description)
            : base(description)
        {
            // The copy constructor also starts with an empty OS list; the caller fills it from the
            // business info.
            _OSVersions = new Collection<string>();
            IdProvider = new Guid("E423AF7C-FC2D-11d2-B126-00805FC73204");
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets description de l'application.
        /// </summary>
        public string Information
        {
            get { return GetBusinessInfoValue(InformationGuid); }
            set { SetBusinessInfoValue(InformationGuid, value); }
        }

        /// <summary>
        /// Gets or sets liste des systèmes d'exploitation compatibles.
        /// </summary>
        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public ICollection<string> OSVersions
        {
            get { return _OSVersions; }
            set { _OSVersions = value; }
        }

        /// <summary>
        /// Gets or sets titre de la mise à jour.
        /// </summary>
        public string Title
        {
            get { return GetBusinessInfoValue(TitleGuid); }
            set { SetBusinessInfoValue(TitleGuid, value); }
        }

        /// <summary>
        /// Gets or sets type de mise à jour.
        /// </summary>
        public SetupUpdateLevel UpdateType
        {
            get
            {
                string value = GetBusinessInfoValue(UpdateTypeGuid);

                // Missing value defaults to Recommanded. A value that is neither a member name nor
                // a number makes Enum.Parse throw.
                if (string.IsNullOrEmpty(value))
                {
                    return SetupUpdateLevel.Recommanded;
                }

                return (SetupUpdateLevel)Enum.Parse(typeof(SetupUpdateLevel), value);
            }

            set { SetBusinessInfoValue(UpdateTypeGuid, value.ToString()); }
        }

        /// <summary>
        /// Gets or sets date mini de validité du système.
        /// </summary>
        /// <value>
        /// Date mini de validité du système.
        /// </value>
        public DateTime ValidityMinDate
        {
            // Written and read with the invariant format, so a value stored on one machine parses
            // on another whatever its culture. No stored value reads as DateTime.MinValue.
            get { return string.IsNullOrEmpty(GetBusinessInfoValue(ValidityMinDateGuid)) ? default(DateTime) : DateTime.Parse(GetBusinessInfoValue(ValidityMinDateGuid), CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeLocal); }
            // The invariant "G" format keeps whole seconds only, so milliseconds are lost when the
            // date is stored.
            set { SetBusinessInfoValue(ValidityMinDateGuid, value.ToString(CultureInfo.InvariantCulture.DateTimeFormat)); }
        }

        /// <summary>
        /// Gets or sets date maxi de validité du système.
        /// </summary>
        /// <value>
        /// Date maxi de validité du systéme.
        /// </value>
        public DateTime ValidityMaxDate
        {
            get { return string.IsNullOrEmpty(GetBusinessInfoValue(ValidityMaxDateGuid)) ? default(DateTime) : DateTime.Parse(GetBusinessInfoValue(ValidityMaxDateGuid), CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeLocal); }
            set { SetBusinessInfoValue(ValidityMaxDateGuid, value.ToString(CultureInfo.InvariantCulture.DateTimeFormat)); }
        }

        /// <summary>
        /// Gets or sets version mini à partir de laquelle il est possible de faire la mise à jour.
        /// </summary>
        public string VersionMin
        {
            get { return GetBusinessInfoValue(VersionMinGuid); }
            set { SetBusinessInfoValue(VersionMinGuid, value); }
        }

        /// <summary>
        /// Gets or sets version maxi à partir de laquelle il est possible de faire la mise à jour.
        /// </summary>
        public string VersionMax
        {
            get { return GetBusinessInfoValue(VersionMaxGuid); }
            set { SetBusinessInfoValue(VersionMaxGuid, value); }
        }

        /// <summary>
        /// Gets or sets version du setup.
        /// </summary>
        public string Version
        {
            get { return GetBusinessInfoValue(VersionGuid); }
            set { SetBusinessInfoValue(VersionGuid, value); }
        }

        /// <summary>
        /// Gets or sets nom de l'application sujette à mise à jour.
        /// </summary>
        public string ApplicationName
        {
            get { return GetBusinessInfoValue(ApplicationNameGuid); }
            set { SetBusinessInfoValue(ApplicationNameGuid, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether si le patch est client ou setup complet.
        /// </summary>
        /// <value>
        /// <c>true</c> si full; sinon, <c>false</c>.
        /// </value>
        public bool FullSetup
        {
            // No default here: when the value is missing, bool.Parse gets null and throws. Set it
            // before reading.
            get { return bool.Parse(GetBusinessInfoValue(FullSetupGuid)); }
            set { SetBusinessInfoValue(FullSetupGuid, value.ToString()); }
        }

        /// <summary>
        /// Gets or sets le type de package à paraméter.
        /// </summary>
        public SetupPackageType PackageDataType
        {
            // Throws when unset, because Enum.Parse rejects a null value.
            get { return (SetupPackageType)Enum.Parse(typeof(SetupPackageType), GetBusinessInfoValue(PackageDataTypeGuid)); }
            set { SetBusinessInfoValue(PackageDataTypeGuid, value.ToString()); }
        }

        /// <summary>
        /// Gets or sets platform supportée (Serveur: Ressource Serveur).
        /// </summary>
        public OSPlatformEnum Platform
        {
            // Throws when unset, just like PackageDataType.
            get { return (OSPlatformEnum)Enum.Parse(typeof(OSPlatformEnum), GetBusinessInfoValue(PlatformGuid)); }
            set { SetBusinessInfoValue(PlatformGuid, value.ToString()); }
        }

        /// <summary>
        /// Gets Dictionnaire des labels pour les informations métier.
        /// </summary>
        /// <param name="businessInfoId">Id de l'information métier.</param>
        /// <remarks>
        /// Cette méthode n'est destinée qu'à être surchargée par les classes dérivées pour complèter le dictionnaire
        /// des labels des informations métier de la classe parente.
        /// </remarks>
        /// <returns>Dictionnaire des labels pour les informations métiers.</returns>
        protected override string GetLabelForBusinessInfo(Guid businessInfoId)
        {
            if (GuidHelper.IsEqual(businessInfoId, InformationGuid))
            {
                return "Information";
            }

            if (GuidHelper.IsEqual(businessInfoId, TitleGuid))
            {
                return "Title";
            }

            if (GuidHelper.IsEqual(businessInfoId, UpdateTypeGuid))
            {
                return "UpdateType";
            }

            if (GuidHelper.IsEqual(businessInfoId, ValidityMaxDateGuid))
            {
                return "Date de validité maxi";
            }

            if (GuidHelper.IsEqual(businessInfoId, ValidityMinDateGuid))
            {
                return "Date de validité mini";
            }

            if (GuidHelper.IsEqual(businessInfoId, VersionMaxGuid))
            {
                return "Version maximale";
            }

            if (GuidHelper.IsEqual(businessInfoId, VersionMinGuid))
            {
                return "Version minimale";
            }

            if (GuidHelper.IsEqual(businessInfoId, VersionGuid))
            {
                return "Version du setup";
            }

            if (GuidHelper.IsEqual(businessInfoId, ApplicationNameGuid))
            {
                return "Nom de l'application installée par le setup";
            }

            if (GuidHelper.IsEqual(businessInfoId, FullSetupGuid))
            {
                return "Vrai si setup complet, faux si setup client";
            }

            if (GuidHelper.IsEqual(businessInfoId, PackageDataTypeGuid))
            {
                return "Type de package";
            }

            if (GuidHelper.IsEqual(businessInfoId, PlatformGuid))
            {
                return "OS cible en 32/64 bits";
            }

            if (GuidHelper.IsEqual(businessInfoId, IsGeneratedGuid))
            {
                return "Le paquet est généré localement.";
            }
            
            // Any id not matched above, including OSVersionsGuid, falls back to the base class
            // label.
            return base.GetLabelForBusinessInfo(businessInfoId);
        }

        /// <summary>
        /// Gets the packages descriptions.
        /// </summary>
        public Collection<SetupDescription> PackagesDescriptions
        {
            // Read-only reference; callers change the contents, and the field goes through
            // serialization with Order 16.
            get { return _packagesDescriptions; }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is generated.
        /// </summary>
        public bool IsGenerated
        {
            get
            {
                bool result;

                // Unlike FullSetup, a missing or unreadable value gives false instead of throwing.
                if (bool.TryParse(GetBusinessInfoValue(IsGeneratedGuid), out result))
                {
                    return result;
                }

                return false;
            }

            set { SetBusinessInfoValue(IsGeneratedGuid, value.ToString()); }
        }
        #endregion
    }
}
