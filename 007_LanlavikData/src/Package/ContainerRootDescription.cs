using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using System.Reflection;
using System.Runtime.Serialization;
using System.Globalization;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Description of a container oriented package.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class ContainerRootDescription : ContainerDescription
    {
        #region CONSTANTS
        /// <summary>
        /// L'identifiant de l'information métier correspondant à la date de génération du package.
        /// </summary>
        private const string GuidBIGeneratedDate = "E429B25A-E5D3-4D1F-9BE3-0C608477E3A1";

        /// <summary>
        /// L'identifiant de l'information métier correspondant à l'utilisateur qui amorce la génération de la package.
        /// </summary>
        private const string GuidBIUserName = "E51DFD48-AA36-4B45-BB52-E831F02E8316";

        /// <summary>
        /// L'identifiant de l'information métier correspondant à l'identifiant propre de la sauvegarde.
        /// </summary>
        private const string GuidBIIdBackup = "E60687F7-01A1-40AA-86AC-DB1CBF673334";

        /// <summary>
        /// L'identifiant de l'information métier correspondant à la taille avant compression.
        /// </summary>
        private const string GuidBIUncompressSize = "E70C92A9-4BFD-11d1-8A95-00C04FB951F3";

        /// <summary>
        /// L'identifiant de l'information métier correspondant à la taille après compression.
        /// </summary>
        private const string GuidBICompressSize = "E724B749-18D6-36AB-9F6D-09C36D9C6016";

        /// <summary>
        /// L'identifiant de l'information métier correspondant au nom de la base où émane les données.
        /// </summary>
        public const string GuidBIBaseName = "884E2022-217D-11DA-B2A4-000E7BBB2B09";

        /// <summary>
        /// L'identifiant de l'information métier correspondant à la version de la base où émane les données.
        /// </summary>
        public const string GuidBIBaseVersion = "7E313997-1327-41DD-8CA9-79F24BE17250";

        /// <summary>
        /// L'identifiant de l'information métier correspondant au libellé typé des données dans la base.
        /// </summary>
        public const string GuidBIBaseLabel = "90C91AD2-FA36-49D6-9516-CE8D570F6F85";

        /// <summary>
        /// L'identifiant de l'information métier correspondant au libellé d'origine des données contenues dans la base.
        /// </summary>
        public const string GuidBIClientBaseLabel = "2D5BA881-99A8-4757-A06E-CB5493B97A39";

        /// <summary>
        /// 'Date de génération'.
        /// </summary>
        private const string LabelBIGeneratedDate = "Date de génération";
    
        /// <summary>
        /// 'Login utilisateur'.
        /// </summary>
        private const string LabelBIUserName = "Login utilisateur";

        /// <summary>
        /// 'Identifiant de la sauvegarde'.
        /// </summary>
        private const string LabelBIIdBackup = "Identifiant de la sauvegarde";

        /// <summary>
        /// 'Taille avant compression'.
        /// </summary>
        private const string LabelBIUncompressSize = "Taille avant compression";
    
        /// <summary>
        /// 'Taille après compression'.
        /// </summary>
        private const string LabelBICompressSize = "Taille après compression";
    
        /// <summary>
        /// 'Nom de la base visée'.
        /// </summary>
        public const string LabelBIBaseName = "Nom de la base visée";

        /// <summary>
        /// 'Version de la base visée'.
        /// </summary>
        public const string LabelBIBaseVersion = "Version de la base visée";
    
        /// <summary>
        /// 'Libellé des données de la base visée'.
        /// </summary>
        public const string LabelBIBaseLabel = "Libellé des données de la base visée";

        /// <summary>
        /// 'Libellé d'origine des données de la base visée'.
        /// </summary>
        public const string LabelBIClientBaseLabel = "Libellé d'origine des données de la base visée";
        #endregion
    
        #region ATTRIBUTS
        /// <summary>
        /// The full type name used to make de-serialization required with a <see cref="System.Runtime.Serialization.DataContractSerializer"/>.
        /// </summary>
        public string FullTypeName
        {
            // This string is appended to the XML namespace on write, and on read is resolved back
            // with Type.GetType to choose the class to instantiate; it must stay a resolvable
            // assembly-qualified name.
            get { return this.GetFulltTypeNameValue("Lanlavik.Data.Package.ContainerRootDescription, ZALNETRO.Data"); }
        }

        /// <summary>
        /// Implémenter cette méthode afin d'indiquer des instances sérialisables au travers d'un DataContractSerializer.
        /// </summary>
        /// <param name="defaultValue">Nom complet du type des providers à connaître.</param>
        /// <returns>Nom complet du type des providers à connaître.</returns>
        protected virtual string GetFulltTypeNameValue(string defaultValue)
        { return defaultValue; }

        /// <summary>
        /// Collections des types à connaître pour sérializer la description en <see cref="ContainerRootDescription"/>.
        /// </summary>
        public Collection<Type> KnownTypes
        {
            // With no override this is null, and the DataContractSerializer then gets no extra
            // known types.
            get { return this.GetTypesToKnown(null); }
        }

        /// <summary>
        /// Implémenter cette méthode afin d'indiquer des instances sérialisables au travers d'un DataContractSerializer.
        /// </summary>
        /// <param name="defaultCollection">Collection des types à connaître pour sérializer la description en <see cref="ContainerRootDescription"/>.</param>
        /// <returns>Collections des types à connaître pour sérializer la description en <see cref="ContainerRootDescription"/>.</returns>
        protected virtual Collection<Type> GetTypesToKnown(Collection<Type> defaultCollection)
        { return defaultCollection; }

        /// <summary>
        /// Date at which the package is generated.
        /// </summary>
        public DateTime GeneratedDate
        {
            get
            {
                DateTime result = DateTime.MinValue;
                // Read and written with the invariant culture so a package written under one
                // locale parses under another; a missing or unparsable value yields
                // DateTime.MinValue.
                DateTime.TryParse(this.GetBusinessInfoValue(new Guid(GuidBIGeneratedDate)), CultureInfo.InvariantCulture, 
                    DateTimeStyles.None, out result);

                return result;
            }
            internal set { this.SetBusinessInfoValue(new Guid(GuidBIGeneratedDate), value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Login of the user who allows generation of the package.
        /// </summary>
        public string UserName
        {
            get { return this.GetBusinessInfoValue(new Guid(GuidBIUserName)); }
            set { this.SetBusinessInfoValue(new Guid(GuidBIUserName), value); }
        }

        /// <summary>
        /// Identifiant du package.
        /// </summary>
        public Guid? Id
        {
            get
            {
                Guid result = Guid.Empty;
                // An absent info gives String.Empty, which leaves the result at Guid.Empty; a
                // present value that is not a Guid makes the Guid constructor throw.
                string value = this.GetBusinessInfoValue(new Guid(GuidBIIdBackup));

                if (String.IsNullOrEmpty(value) == false)
                    result = new Guid(value);

                // Never null: a missing Id comes back as Guid.Empty, so null checks on Id are
                // never true.
                return result;
            }
            // Setting null stores String.Empty, because Nullable<Guid>.ToString returns an empty
            // string when there is no value.
            set { this.SetBusinessInfoValue(new Guid(GuidBIIdBackup), value.ToString()); }
        }

        /// <summary>
        /// Size before a compression of the data.
        /// </summary>
        public long UncompressSize
        {
            // A missing or unparsable value leaves 0, not -1, because TryParse writes 0 on
            // failure; -1 only comes back when -1 was stored.
            get { long result = -1; long.TryParse(this.GetBusinessInfoValue(new Guid(GuidBIUncompressSize)), out result); return result; }
            internal set { this.SetBusinessInfoValue(new Guid(GuidBIUncompressSize), value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Size after compression of the data.
        /// </summary>
        public long CompressSize
        {
            get { long result = -1; long.TryParse(this.GetBusinessInfoValue(new Guid(GuidBICompressSize)), out result); return result; }
            internal set { this.SetBusinessInfoValue(new Guid(GuidBICompressSize), value.ToString(CultureInfo.InvariantCulture)); }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Implémenter cette méthode afin de faire la distinction entre les BI propre à du métier ou à l'outil.
        /// </summary>
        /// <param name="businessInfoId">L'information métier dont on recherche une signification.</param>
        /// <returns>Une valeur indiquant si traite d'une information métier interne à l'outil.</returns>
        public virtual bool IsToolsBusinessInfo(Guid businessInfoId)
        {
            // Never true for a Guid, so this guard never throws.
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");

            string id = businessInfoId.ToString();

            // All nine identifiers count as tool information, including the four public database
            // ones.
            return id.Equals(GuidBIGeneratedDate, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIUserName, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIIdBackup, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIUncompressSize, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBICompressSize, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIBaseName, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIBaseLabel, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIClientBaseLabel, StringComparison.InvariantCultureIgnoreCase) == true ||
                id.Equals(GuidBIBaseVersion, StringComparison.InvariantCultureIgnoreCase) == true;
        }

        /// <summary>
        /// Test GetBusinessInfo() != null.
        /// </summary>
        /// <param name="businessInfoId"><see cref="BusinessInfo.Id"/>.</param>
        /// <returns><c>true</c> if instance of element exists.</returns>
        protected bool HasBusinessInfo(Guid businessInfoId)
        { return this.GetBusinessInfo(businessInfoId) != null; }
    
        /// <summary>
        /// Retrouve la valeur d'une information de métier depuis son identifiant universel unique.
        /// </summary>
        /// <param name="businessInfoId">L'information métier recherchée.</param>
        /// <returns>La valeur de l'information depuis ce <see cref="Guid"/> donné.</returns>
        public string GetBusinessInfoValue(Guid businessInfoId)
        {
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");

            BusinessInfo businessInfo = this.GetBusinessInfo(businessInfoId);

            if (businessInfo != null)
                return businessInfo.Value;
            else
                return String.Empty;
        }

        /// <summary>
        /// Modifie la valeur d'une information métier depuis son identifiant, en la créant si elle n'existe pas.
        /// </summary>
        /// <param name="businessInfoId">Identifiant de l'information métier.</param>
        /// <param name="value">La valeur de l'information métier.</param>
        protected void SetBusinessInfoValue(Guid businessInfoId, string value)
        {
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");
        
            // Only creates a new info when none with this Id exists; an existing one is updated in
            // place.
            if (this.UpdateBusinessInfoValue(businessInfoId, value) == false)
            {
                // On crée l'information
                string label = this.GetLabelForBusinessInfo(businessInfoId);
                bool isSLInfo = this.GetBusinessInfoIsInfoSL(businessInfoId);
                // The three-argument constructor adds the new info to this description before its
                // value is set.
                BusinessInfo info = new BusinessInfo(businessInfoId, label, this);
                info.Value = value;
                info.IsSLInfo = isSLInfo;
            }
        }
    
        /// <summary>
        /// Implémenter cette méthode afin de renvoyer le libellé en fonction de la BI Id transmise en paramètre.
        /// </summary>
        /// <param name="businessInfoId">L'ID d'une information métier.</param>
        /// <returns>Le libellé associé à l'ID métier passé en paramètre.</returns>
        protected virtual string GetLabelForBusinessInfo(Guid businessInfoId)
        {
            // Never true for a Guid, so this guard never throws.
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");

            string businessInfoIdAsString = businessInfoId.ToString();
            if (businessInfoIdAsString.Equals(GuidBIGeneratedDate, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIGeneratedDate;
            else if (businessInfoIdAsString.Equals(GuidBIUserName, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIUserName;
            else if (businessInfoIdAsString.Equals(GuidBIIdBackup, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIIdBackup;
            else if (businessInfoIdAsString.Equals(GuidBIUncompressSize, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIUncompressSize;
            else if (businessInfoIdAsString.Equals(GuidBICompressSize, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBICompressSize;
            else if (businessInfoIdAsString.Equals(GuidBIBaseName, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIBaseName;
            else if (businessInfoIdAsString.Equals(GuidBIBaseVersion, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIBaseVersion;
            else if (businessInfoIdAsString.Equals(GuidBIBaseLabel, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIBaseLabel;
            else if (businessInfoIdAsString.Equals(GuidBIClientBaseLabel, StringComparison.InvariantCultureIgnoreCase) == true)
                return LabelBIClientBaseLabel;
            else
                return String.Empty;
        }

        /// <summary>
        /// Implémenter cette méthode afin de déterminer si l'information métier est propre à un développement Lanlavik ou non.
        /// </summary>
        /// <param name="businessInfoId">L'ID d'une information métier.</param>
        /// <returns>Une valeur indiquant si l'information est une information Lanlavik (dev signé Lanlavik) ou pas.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison",
            MessageId = "System.String.Equals(System.String,System.StringComparison)")]
        protected virtual bool GetBusinessInfoIsInfoSL(Guid businessInfoId)
        {
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");

            string id = businessInfoId.ToString();

            // Only the date and user name count as Lanlavik information; every other identifier,
            // listed or not, returns false.
            if (id.Equals(GuidBIGeneratedDate, StringComparison.InvariantCultureIgnoreCase) == true)
                return true;
            else if (id.Equals(GuidBIUserName, StringComparison.InvariantCultureIgnoreCase) == true)
                return true;
            else if (id.Equals(GuidBIIdBackup, StringComparison.InvariantCultureIgnoreCase) == true)
                return false;
            else if (id.Equals(GuidBIUncompressSize, StringComparison.InvariantCultureIgnoreCase) == true)
                return false;
            else if (id.Equals(GuidBICompressSize, StringComparison.InvariantCultureIgnoreCase) == true)
                return false;

            return false;
        }
    
        /// <summary>
        /// Update the value of the BusinessInfo with the specified Id if it exists.
        /// </summary>
        /// <param name="businessInfoId">Identifiant de l'information métier dont on modifie la valeur.</param>
        /// <param name="value">La nouvelle valeur.</param>
        /// <returns>Le résultat de l'operation, true en cas de succès, false sinon.</returns>
        protected bool UpdateBusinessInfoValue(Guid businessInfoId, string value)
        {
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");
        
            BusinessInfo businessInfo = this.GetBusinessInfo(businessInfoId);
            if (businessInfo != null)
            {
                // The info's own freeze state is saved and replaced by the description's for the
                // duration of the write, so a frozen description refuses the change and an
                // unfrozen one allows it whatever the info says.
                bool freezeState = businessInfo.IsFrozen;
                try
                {
                    // Restored in finally so a refused write does not leave the info carrying the
                    // description's flag.
                    businessInfo.IsFrozen = this.IsFrozen;

                    businessInfo.Value = value;
                }
                finally
                {
                    //On met à jour le Frozen avec la valeur initiale.
                    businessInfo.IsFrozen = freezeState;
                }
            }

            return businessInfo != null;
        }

        /// <summary>
        /// Indicate if description is a valid description to generate.
        /// </summary>
        /// <param name="br">In case of trouble, the <see cref="BusinessResult"/> holds the details.</param>
        public virtual void ControlToGenerate(BusinessResult br)
        {
            // Violations are collected on br rather than thrown, so every failing check is
            // reported together.
            if (String.IsNullOrEmpty(this.UserName) == true)
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'UserName' is void");

            // Skipped when IdProvider is null or its string form is empty.
            if ((this.IdProvider == null) || (String.IsNullOrEmpty(this.IdProvider.ToString()) == true))
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'IdProvider' is void or empty");

            // Id (identification du descriptif d'archive)
            if ((this.Id == null) || (this.Id == Guid.Empty))
                this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Indicate if description is a valid description to restore.
        /// </summary>
        /// <param name="br">In case of trouble, the <see cref="BusinessResult"/> holds the details.</param>
        public virtual void ControlToRestore(BusinessResult br)
        {
            // Always false for the same reason: Id is never null and its text is never empty, so
            // Guid.Empty passes.
            if ((this.Id == null) || (String.IsNullOrEmpty(this.Id.ToString()) == true))
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'Id' is void or empty");

            // A DateTime always formats to a non-empty string, so MinValue passes this check.
            if (String.IsNullOrEmpty(this.GeneratedDate.ToString(CultureInfo.CurrentCulture)) == true)
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'GeneratedDate' is void or empty");

            if (String.IsNullOrEmpty(UserName) == true)
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'UserName' is void");

            // A missing size reads as 0 and the constructor's -1 as -1; both fail here.
            if (this.UncompressSize <= 0)
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'UncompressSize' is not defined");

            if (this.CompressSize <= 0)
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'CompressSize' is not defined");

            if ((this.IdProvider == null) || (String.IsNullOrEmpty(this.IdProvider.ToString()) == true))
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error,
                    Internal.ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", "'IdProvider' is void or empty");
        }
        #endregion

        #region INTERNALS
        /// <summary>
        /// The final label of the package.
        /// </summary>
        public virtual string FinalName
        {
            get
            {
                // Uses the current local time at each read, so two reads can give different names.
                return String.Format(CultureInfo.InvariantCulture, "Package_{0}.svgx", 
                    DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss", CultureInfo.InvariantCulture));
            }
        }
        #endregion

        #region CTORS/DTOR
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerRootDescription"/> class.
        /// </summary>
        public ContainerRootDescription()
        {
            // Each assignment goes through SetBusinessInfoValue, so a new description always
            // starts with these five infos present.
            this.GeneratedDate = DateTime.MinValue;
            // Stored as String.Empty, which Id then reads back as Guid.Empty.
            this.Id = null;
            this.UserName = String.Empty;
            this.UncompressSize = -1;
            this.CompressSize = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerRootDescription"/> class.
        /// </summary>
        /// <param name="description"><see cref="ContainerRootDescription"/> source.</param>
        public ContainerRootDescription(ContainerRootDescription description)
            : base(description)
        { }
    
        /// <summary>
        /// The list of <see cref="KnownTypeAttribute"/> to use for serializer.
        /// </summary>
        /// <returns>List of known types permit to serialize and de-serialize the <see cref="ContainerRootDescription"/> from a <see cref="DataContractSerializer"/>.</returns>
        public static Type[] GetKnownTypes()
        {
            Type t = null;
            try
            {
                // Optional type: when it cannot be found or loaded only ContainerDescription is
                // registered, so reading works without that assembly.
                t = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data");
            }
            catch (TargetInvocationException)
            { }
            catch (TypeLoadException)
            { }
            catch (System.IO.FileNotFoundException)
            { }
            catch (System.IO.FileLoadException)
            { }
        
            Type[] knownClassAttributes = null;
            if (t == null)
            {
                knownClassAttributes = new Type[] 
                { 
                    typeof(ContainerDescription)
                };
            }
            else
            {
                knownClassAttributes = new Type[]
                { 
                    typeof(ContainerDescription),
                    t
                };
            }

            return knownClassAttributes;
        }
        #endregion
    }
}
