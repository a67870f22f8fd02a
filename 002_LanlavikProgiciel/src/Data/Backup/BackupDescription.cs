/*
 * Describes the root container of a backup package. Each backup attribute is kept as a string
 * business info, keyed by a GUID, in the inherited store: application radical and version, client
 * identity, domain id, trigger and content type, base dataset fields and SQL Server version. The
 * typed properties convert to and from those strings on every access, so nothing is cached and
 * each read parses the stored text again. The overrides tell the base class which of these keys
 * are tool infos, which label each one has and which count as SL infos. ControlToGenerate and
 * ControlToRestore check the required attributes into a BusinessResult, and FinalName builds the
 * package file name from them.
 */
#region Initialisations
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;

using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Data.Process;
using Lanlavik.Data.SqlClient;
#endregion
namespace Lanlavik.Progiciel.Data.Backup
{
    /// <summary>
    /// Conteneur racine du package de sauvegarde
    /// </summary>
    [DataContract]
    [KnownType(typeof(ContainerRootDescription))]
    [KnownType(typeof(BackupTriggerType))]
    [KnownType(typeof(BackupContentType))]
    public class BackupDescription : ContainerRootDescription
    {
        #region constantes privees

        /// <summary>
        /// GUID keys under which the typed properties below store their values as business infos;
        /// GuidBIVerSqlServer is public so other classes can address the same entry.
        /// </summary>
        private const string GuidBITriggerType = "E9225296-C759-11d1-A02B-00C04FB6809F";
        private const string GuidBIContentType = "ECAA98ED-811D-4B29-9BF4-DA4D2D8E8221";
        private const string GuidBIRadProgiciel = "F1ED7D4C-F863-4de6-A1CA-7253EFDEE1F3";
        private const string GuidBIVerProgiciel = "B4311566-D5CA-3E62-8BE8-A8F3F2255CD2";
        private const string GuidBIIdClient = "B6EB52D5-BB1C-3380-8BCA-345FF43F4B04";
        private const string GuidBIDomain = "b91a4db4-3630-11dc-9eaa-00161718cf63";
        public const string GuidBIVerSqlServer = "52943709-1abb-4abe-b413-41e8bb6d0462";

        /// <summary>
        /// Labels returned by GetLabelForBusinessInfo when the base class gives none; each label
        /// pairs with the key of the same suffix above.
        /// </summary>
        private const string LabelBITriggerType = "Type d'action";
        private const string LabelBIContentType = "Type de contenu";
        private const string LabelBIRadProgiciel = "Radical progiciel concerné";
        private const string LabelBIVerProgiciel = "Version progiciel concerné";
        private const string LabelBIIdClient = "Identifiant client";
        private const string LabelBIDomain = "Identifiant du domaine concerné";
        public const string LabelBIVerSqlServer = "Version SQL Server concerné";

        #endregion constantes

        #region construction interne

        /// <summary>
        /// Returns the same fixed assembly-qualified type name for every call, whatever default the
        /// base passes in.
        /// </summary>
        protected override String GetFulltTypeNameValue(String defaultValue)
        {
            return "Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data";
        }
        /// <summary>
        /// Builds the known-type list from the base's list with BackupDescription appended last,
        /// for example a default of [A, B] gives [A, B, BackupDescription]; a null default gives a
        /// list holding only BackupDescription, and no duplicate check is made.
        /// </summary>
        protected override Collection<Type> GetTypesToKnown(Collection<Type> defaultCollection)
        {
            Collection<Type> knownTypeCollection = null;
            // Ajout des types manquant liés a IP.Data.Backup
            if (defaultCollection == null)
            {
                knownTypeCollection = new Collection<Type>();
            }
            else
            {
                knownTypeCollection = new Collection<Type>(defaultCollection);
            }
            knownTypeCollection.Add(typeof(BackupDescription));

            return knownTypeCollection;
        }
        #endregion

        #region champs Radical applicatif
        /// <summary>
        /// Radical progiciel concerné
        /// </summary>
        /// <value>Radical progiciel</value>
        public RadicalApplication RadicalApplication
        {
            // Enum.Parse runs on each read and throws ArgumentNullException when no radical is
            // stored and ArgumentException for an undefined name, which is why the controls below
            // test the raw value before reading this property; the setter stores the enum name
            // from ToString.
            get { return ((RadicalApplication)Enum.Parse(typeof(RadicalApplication), GetBusinessInfoValue(new Guid(GuidBIRadProgiciel)))); }
            internal set { SetBusinessInfoValue(new Guid(GuidBIRadProgiciel), value.ToString()); }
        }
        /// <summary>
        /// Version progiciel concerné
        /// </summary>
        /// <value>La version du progiciel</value>
        public Version VersionApplication
        {
            get
            {
                // A missing or empty entry reads as null; otherwise the text must hold two to four
                // numeric parts, so "3.2" gives 3.2 while "3" makes the Version constructor throw.
                String version = GetBusinessInfoValue(new Guid(GuidBIVerProgiciel));
                if (string.IsNullOrEmpty(version))
                {
                    return null;
                }
                else
                {
                    return new Version(version);
                }
            }
            internal set
            {
                // Null is stored as a null value, so a later read returns null through the empty
                // check in the getter.
                if (value != null)
                {
                    SetBusinessInfoValue(new Guid(GuidBIVerProgiciel), value.ToString());
                }
                else
                {
                    SetBusinessInfoValue(new Guid(GuidBIVerProgiciel), null);
                }
            }
        }
        /// <summary>
        /// Identifiant client
        /// </summary>
        /// <value>Identifiant client</value>
        public String ClientIdentity
        {
            // Stored and returned as the raw string with no conversion; the controls treat null or
            // empty as missing.
            get { return GetBusinessInfoValue(new Guid(GuidBIIdClient)); }
            internal set { SetBusinessInfoValue(new Guid(GuidBIIdClient), value); }
        }
        #endregion

        #region champs Domaine applicatif
        /// <summary>
        /// Identifiant du domaine concerné
        /// </summary>
        /// <value>identifiant du domaine</value>
        public Int32 IdDomain
        {
            get
            {
                Int32 idDomain = Int32.MinValue;
                // TryParse always assigns its out argument and sets it to 0 when the entry is
                // missing or not an integer, so such a domain reads as 0; the controls only flag
                // negative ids, and ArgsHelper adds the domain container only for ids above 0.
                Int32.TryParse(GetBusinessInfoValue(new Guid(GuidBIDomain)), out idDomain);
                return idDomain;
            }
            // Written with the invariant culture so the stored text parses back the same under any
            // current culture.
            internal set { SetBusinessInfoValue(new Guid(GuidBIDomain), value.ToString(CultureInfo.InvariantCulture)); }
        }
        #endregion

        #region champs package de restauration

        /// <summary>
        /// Type de lancement de l'action
        /// </summary>
        public BackupTriggerType TriggerType
        {
            get
            {
                try
                {
                    // ArgumentNullException is caught before ArgumentException because it derives
                    // from it; a missing entry and an unknown name both fall back to CommandLine,
                    // the value the parameterless constructor writes.
                    return ((BackupTriggerType)Enum.Parse(typeof(BackupTriggerType), GetBusinessInfoValue(new Guid(GuidBITriggerType))));
                }
                catch (ArgumentNullException)
                {
                    return BackupTriggerType.CommandLine;
                }
                catch (ArgumentException)
                {
                    return BackupTriggerType.CommandLine;
                }
            }
            internal set { SetBusinessInfoValue(new Guid(GuidBITriggerType), value.ToString()); }
        }

        /// <summary>
        /// Type du contenu du package
        /// </summary>
        public BackupContentType ContentType
        {
            get
            {
                try
                {
                    // Same fallback as TriggerType: a missing or unparsable entry reads as Domain,
                    // which is also what the parameterless constructor writes.
                    return ((BackupContentType)Enum.Parse(typeof(BackupContentType), GetBusinessInfoValue(new Guid(GuidBIContentType))));
                }
                catch (ArgumentNullException)
                {
                    return BackupContentType.Domain;
                }
                catch (ArgumentException)
                {
                    return BackupContentType.Domain;
                }
            }
            internal set { SetBusinessInfoValue(new Guid(GuidBIContentType), value.ToString()); }
        }

        /// <summary>
        /// Nom du jeu de données de base
        /// </summary>
        public String BaseName
        {
            // Uses a literal GUID key that is not among the constants above, so
            // IsToolsBusinessInfo, GetLabelForBusinessInfo and GetBusinessInfoIsInfoSL leave this
            // entry to the base class; BaseVersion and BaseLabel are handled the same way.
            get { return GetBusinessInfoValue(new Guid("884E2022-217D-11DA-B2A4-000E7BBB2B09")); }
            set { SetBusinessInfoValue(new Guid("884E2022-217D-11DA-B2A4-000E7BBB2B09"), value); }
        }
        /// <summary>
        /// Version du modèle du jeu de données de base
        /// </summary>
        public Version BaseVersion
        {
            get
            {
                Version version = null;
                String sVersion = GetBusinessInfoValue(new Guid("7E313997-1327-41DD-8CA9-79F24BE17250"));
                // A missing or empty entry gives null, which FinalName renders as "0"; a non-empty
                // entry must be a valid version string or the constructor throws.
                if (!String.IsNullOrEmpty(sVersion))
                {
                    version = new Version(sVersion);
                }
                return version;
            }
            // The setter calls ToString on the value, so it needs a non-null Version; unlike
            // VersionApplication it has no branch that stores null.
            set { SetBusinessInfoValue(new Guid("7E313997-1327-41DD-8CA9-79F24BE17250"), value.ToString()); }
        }
        /// <summary>
        /// Libellé du jeu de données de base
        /// </summary>
        public String BaseLabel
        {
            get
            {
                Guid infoBase = new Guid("90C91AD2-FA36-49D6-9516-CE8D570F6F85");
                // Returns null when no entry exists for this key, otherwise the stored string.
                if (Contains(infoBase))
                {
                    return GetBusinessInfoValue(infoBase);
                }
                else
                    return null;
            }
            set
            {
                Guid infoBase = new Guid("90C91AD2-FA36-49D6-9516-CE8D570F6F85");
                // Null removes the entry rather than storing null, so afterwards Contains is false
                // and the getter returns null; when no entry exists, nothing is removed.
                if (value != null)
                {
                    SetBusinessInfoValue(infoBase, value);
                }
                else
                {
                    if (Contains(infoBase))
                    {
                        RemoveInfo(infoBase);
                    }
                }
            }
        }

        /// <summary>
        /// Obtient ou définie la version du serveur Sql.
        /// </summary>
        public Version VersionSqlServer
        {
            get
            {
                String version = GetBusinessInfoValue(new Guid(BackupDescription.GuidBIVerSqlServer));
                // A missing or empty entry yields SqlServerVersionHelper.Sql2008R2 instead of
                // null, so a reader cannot tell an unset version from one stored with that value.
                if (String.IsNullOrEmpty(version))
                {
                    return (SqlServerVersionHelper.Sql2008R2);
                }
                else
                {
                    return new Version(version);
                }
            }
            internal set
            {
                if (value != null)
                {
                    SetBusinessInfoValue(new Guid(BackupDescription.GuidBIVerSqlServer), value.ToString());
                }
                else
                {
                    SetBusinessInfoValue(new Guid(BackupDescription.GuidBIVerSqlServer), null);
                }
            }
        }

        #endregion

        #region décorateur

        public override bool IsToolsBusinessInfo(System.Guid businessInfoId)
        {
            // A GUID the base already recognises returns true at once; otherwise it is matched
            // against the seven constants above.
            if (base.IsToolsBusinessInfo(businessInfoId))
            {
                return true;
            }
            else
            {
                // Guid.ToString gives the lowercase hyphenated form while most constants are
                // uppercase, so every comparison must ignore case; GuidBIRadProgiciel, for
                // example, only matches through InvariantCultureIgnoreCase.
                String businessInfoGuid = businessInfoId.ToString();
                return (businessInfoGuid.Equals(GuidBITriggerType, StringComparison.InvariantCultureIgnoreCase) ||
                        businessInfoGuid.Equals(GuidBIContentType, StringComparison.InvariantCultureIgnoreCase) ||
                        businessInfoGuid.Equals(GuidBIRadProgiciel, StringComparison.InvariantCultureIgnoreCase) ||
                        businessInfoGuid.Equals(GuidBIVerProgiciel, StringComparison.InvariantCultureIgnoreCase) ||
                        businessInfoGuid.Equals(GuidBIIdClient, StringComparison.InvariantCultureIgnoreCase) ||
                        businessInfoGuid.Equals(GuidBIDomain, StringComparison.InvariantCultureIgnoreCase) ||
                        businessInfoGuid.Equals(GuidBIVerSqlServer, StringComparison.InvariantCultureIgnoreCase));
            }
        }
        protected override String GetLabelForBusinessInfo(System.Guid businessInfoId)
        {
            // A non-empty label from the base wins; only a null or empty one leads to the local
            // labels, and an unknown GUID then yields String.Empty rather than null.
            String result = base.GetLabelForBusinessInfo(businessInfoId);
            if (string.IsNullOrEmpty(result))
            {
                String businessInfoGuid = businessInfoId.ToString();
                if (businessInfoGuid.Equals(GuidBITriggerType, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBITriggerType;
                }
                else if (businessInfoGuid.Equals(GuidBIContentType, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBIContentType;
                }
                else if (businessInfoGuid.Equals(GuidBIRadProgiciel, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBIRadProgiciel;
                }
                else if (businessInfoGuid.Equals(GuidBIVerProgiciel, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBIVerProgiciel;
                }
                else if (businessInfoGuid.Equals(GuidBIIdClient, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBIIdClient;
                }
                else if (businessInfoGuid.Equals(GuidBIDomain, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBIDomain;
                }
                else if (businessInfoGuid.Equals(GuidBIVerSqlServer, StringComparison.InvariantCultureIgnoreCase))
                {
                    return LabelBIVerSqlServer;
                }
                else return String.Empty;
            }
            else
            {
                return result;
            }
        }
        protected override bool GetBusinessInfoIsInfoSL(System.Guid businessInfoId)
        {
            // A true answer from the base is kept; otherwise only the radical, application version
            // and domain keys return true, while trigger type, content type, client id, SQL Server
            // version and any other GUID return false.
            bool isSL = base.GetBusinessInfoIsInfoSL(businessInfoId);
            if (!isSL)
            {
                String businessInfoGuid = businessInfoId.ToString();
                if (businessInfoGuid.Equals(GuidBITriggerType, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                else if (businessInfoGuid.Equals(GuidBIContentType, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                else if (businessInfoGuid.Equals(GuidBIRadProgiciel, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                else if (businessInfoGuid.Equals(GuidBIVerProgiciel, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                else if (businessInfoGuid.Equals(GuidBIIdClient, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                else if (businessInfoGuid.Equals(GuidBIDomain, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                else if (businessInfoGuid.Equals(GuidBIVerSqlServer, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                else return false;
            }
            else
            {
                return isSL;
            }
        }
        #endregion

        #region overridable logique service

        /// <summary>
        /// Cette méthode va contrôler que les informations sont cohérentes avant une génération.
        /// </summary>
        /// <param name="br">Le résultats métier.</param>
        public override void ControlToGenerate(BusinessResult br)
        {
            // Each check adds its own violation, so one call can record up to four errors; with a
            // null br no check runs, but the base control is still called.
            if (br != null)
            {
                // A missing radical info is reported as a violation before RadicalApplication is
                // read.
                if (string.IsNullOrEmpty(GetBusinessInfoValue(new Guid(GuidBIRadProgiciel))) || this.RadicalApplication == 0)
                {
                    // Radical applicatif incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The application was not identified.");
                }
                // VersionApplication is read twice here, and each read parses the stored string
                // again; a malformed stored version throws at this point instead of adding a
                // violation.
                if (this.VersionApplication == null || string.IsNullOrEmpty(this.VersionApplication.ToString()))
                {
                    // Version du domaine incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The version was not destribed.");
                }
                if (string.IsNullOrEmpty(ClientIdentity))
                {
                    // Identifiant client incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The name of the user was not identified.");
                }
                // Only a negative id is reported; a missing or non-numeric id reads as 0 and
                // passes.
                if (this.IdDomain < 0)
                {
                    // Domaine incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The id's domain was not identified.");
                }

            }
            // The base control runs after the local checks, whatever they found.
            base.ControlToGenerate(br);
        }
        /// <summary>
        /// Cette méthode va contrôler que les informations sont cohérentes avant un restauration.
        /// </summary>
        /// <param name="br">Le résultats métier.</param>
        public override void ControlToRestore(BusinessResult br)
        {
            // Runs the same four checks as ControlToGenerate, with the same error kind and
            // resource key, so a change to the required fields has to be made in both methods.
            if (br != null)
            {
                if (string.IsNullOrEmpty(GetBusinessInfoValue(new Guid(GuidBIRadProgiciel))) || this.RadicalApplication == 0)
                {
                    // Radical applicatif incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The application was not identified.");
                }
                if (this.VersionApplication == null || string.IsNullOrEmpty(this.VersionApplication.ToString()))
                {
                    // Version du domaine incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The version was not destribed.");
                }
                if (string.IsNullOrEmpty(ClientIdentity))
                {
                    // Identifiant client incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The name of the user was not identified.");
                }
                if (this.IdDomain < 0)
                {
                    // Domaine incorrect
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Error, "Backup.ServerErrors.GenerateArgsError", "The id's domain was not identified.");
                }
            }
            base.ControlToRestore(br);
        }
        #endregion

        #region conception du nom

        /// <summary>
        /// Nom final du package
        /// </summary>
        public override String FinalName
        {
            // Reading RadicalApplication inside the name throws when no radical is stored, so the
            // name can only be built once the radical has been set.
            get
            {
                String version = "0";
                if (BaseVersion != null)
                {
                    version = BaseVersion.ToString(2);
                }
                // Example: radical X, version 3.2, domain 12 gives
                // "X-3.2_12_2024.05.01_03.15.00.svgx". "HH" is a 24-hour clock, so 03:15 and
                // 15:15 give different names. The time is read on each access,
                // so two reads can differ.
                return String.Format(CultureInfo.InvariantCulture, "{0}-{1}_{2}_{3}.svgx", this.RadicalApplication, version, IdDomain.ToString(CultureInfo.InvariantCulture), DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss", CultureInfo.InvariantCulture));
            }
        }
        #endregion

        #region Constructeurs de base

        /// <summary>
        /// Delegates with no filter, so a new description holds only trigger type CommandLine and
        /// content type Domain until other properties are set.
        /// </summary>
        public BackupDescription() : this(null, BackupTriggerType.CommandLine, BackupContentType.Domain)
        { }

        public BackupDescription(DomainFilter domainFilter, BackupTriggerType triggerType, BackupContentType contentType)
        {
            // With a filter, its five values go through the internal setters, each writing one
            // business info; a null filter version is stored as null, and a null label leaves no
            // label entry.
            if (domainFilter != null)
            {
                this.RadicalApplication = domainFilter.RadicalApplication;
                this.VersionApplication = domainFilter.VersionApplication;
                this.ClientIdentity = domainFilter.ClientIdentity;
                this.IdDomain = domainFilter.IdDomain;
                this.BaseLabel = domainFilter.DatasetLabel;
            }
            // Trigger and content types are written after the filter values in every case, so both
            // always have an entry.
            this.TriggerType = triggerType;
            this.ContentType = contentType;
        }

        #endregion
    }
}
