/*
 * Rebuilds an InstalledLicence from a binary stream made of nested blocks. The base reader walks
 * the blocks using the layout from GetBlockStructure. It calls HandlingBlock when a block opens,
 * HandleValue for each value, and HandledBlock when the block closes. Values build up in the
 * Values queue and are consumed in file order when their block closes. HandlingBlock creates the
 * object for a block and HandledBlock fills it and attaches it to the licence, so the private
 * fields carry that object between the callbacks. Read is the entry point, because it creates the
 * licence that the handlers write into.
 */
using System;
using System.Globalization;
using System.IO;
using Lanlavik.IO;
using Lanlavik.Progiciel.Data.Licence.IO;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Lit une Licence
    /// </summary>
    internal class LicenceReader : StructuredBinaryBlockReader
    {
        /// <summary>
        /// Created by Read before parsing starts; every HandledBlock branch that stores data writes
        /// into this instance.
        /// </summary>
        private InstalledLicence _licence;
        /// <summary>
        /// The fields below hold the object under construction for their block kind: HandlingBlock
        /// creates it when the block opens and HandledBlock completes it when it closes, so a later
        /// block of the same kind replaces it.
        /// </summary>
        private Module _module;
        /// <summary>
        /// Replaced when an Activities block opens and set to null when a Volume block opens, so it
        /// only gathers Activity blocks closed between those points.
        /// </summary>
        private ActivityCollection _activities;
        /// <summary>
        /// Last Activity read; the Volume branch takes it as the volume's activity.
        /// </summary>
        private Activity _activity;
        private DomainDescription _domainDescription;
        private Activation _activation;
        private Volume _volume;

        /// <summary>
        /// Crée un instance de LicenceReader
        /// </summary>
        /// <param name="stream"></param>
        internal LicenceReader(Stream stream, int versionNumber)
            : base(stream)
        {
            // The constructor's version picks the initial layout; a Header block later replaces it
            // with the version stored in the file.
            SetBlockStructure(versionNumber);
        }

        /// <summary>
        /// Structure des blocs de la version passée en paramètre
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        protected override BinaryBlockStructure[] GetBlockStructure(Int32 version)
        {
            // Only version 1 is known; any other number, whether passed to the constructor or read
            // from a Header, throws. For example, a header carrying 2 stops the read with "Licence
            // version not supported".
            switch (version)
            {
                case 1:
                    // Entries are listed in file order and Level is the nesting depth:
                    // ImmutableData at 1 holds CryptedData at 2, then SignedData at 3, then
                    // LicenceInformations at 4, whose children DomainDescription and Activities
                    // sit at 5. Mandatory is false for Activity, Module, Volumes and the blocks
                    // under MutableData.
                    return new BinaryBlockStructure[] 
                    { 
                        new BinaryBlockStructure() 
                        { 
                            Level = 1, Kind = BinaryBlockKind.Header, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        { 
                            Level = 1, Kind = BinaryBlockKind.ImmutableData, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        { 
                            Level = 2, Kind = BinaryBlockKind.CryptedData, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 3, Kind = BinaryBlockKind.SignedData, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 4, Kind = BinaryBlockKind.LicenceInformations, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 5, Kind = BinaryBlockKind.DomainDescription, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 5, Kind = BinaryBlockKind.Activities, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 6, Kind = BinaryBlockKind.Activity, Mandatory = false 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 4, Kind = BinaryBlockKind.Modules, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 5, Kind = BinaryBlockKind.Module, Mandatory = false 
                        },
                        //contenu facultatif pour la partie volumes
                        new BinaryBlockStructure() 
                        {
                            Level = 4, Kind = BinaryBlockKind.Volumes, Mandatory = false 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 4, Kind = BinaryBlockKind.Volume, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 1, Kind = BinaryBlockKind.MutableData, Mandatory = true 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 2, Kind = BinaryBlockKind.CryptedData, Mandatory = false 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 3, Kind = BinaryBlockKind.Activation, Mandatory = false 
                        },
                        new BinaryBlockStructure() 
                        {
                            Level = 3, Kind = BinaryBlockKind.LockingData, Mandatory = false 
                        }
                    };
                default:
                    throw new Exception("Licence version not supported");
            }
        }

        /// <summary>
        /// Called when a block opens; the base handler runs before this class allocates anything.
        /// </summary>
        internal override void HandlingBlock(BinaryBlockKind kind, Int32 size)
        {
            base.HandlingBlock(kind, size);
            // Container and wrapper kinds need no object. Kinds whose values fill an instance get
            // a new one here, so each Module, Activity or Volume block has its own object.
            switch (kind)
            {
                case BinaryBlockKind.Modules:
                    break;
                case BinaryBlockKind.Module:
                    _module = new Module();
                    break;
                case BinaryBlockKind.LicenceInformations:
                    break;
                case BinaryBlockKind.DomainDescription:
                    _domainDescription = new DomainDescription();
                    break;
                case BinaryBlockKind.Activities:
                    _activities = new ActivityCollection();
                    break;
                case BinaryBlockKind.Activity:
                    _activity = new Activity();
                    break;
                case BinaryBlockKind.Activation:
                    _activation = new Activation();
                    break;
                case BinaryBlockKind.Volumes:
                    break;
                case BinaryBlockKind.Volume:
                    {
                        _volume = new Volume();
                        //initialisation de l'activité du volume à null pour gérer le cas où il n'y a aucun volume
                        _activity = null;
                        // Because _activities is also cleared, Activity blocks closed after this
                        // point are not added to the licence's activity list until another
                        // Activities block opens; they only feed _activity for the volume.
                        _activities = null;
                        break;
                    }
            }
        }

        internal override void HandledBlock(BinaryBlockKind kind, Int32 size)
        {
            // Each branch dequeues its block's values in exactly the order they were written.
            // Swapping two Dequeue calls would, for example, put the application name into
            // ClientId.
            switch (kind)
            {
                case BinaryBlockKind.Module:
                    // Each module is attached as soon as its block closes, so _licence.Modules
                    // keeps the file order.
                    _module.Code = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _licence.Modules.Add(_module);
                    break;
                case BinaryBlockKind.Header:
                    {
                        // The header's first value is the format version, and the rest of the file
                        // is read with that version's layout.
                        int version = Convert.ToInt32(Values.Dequeue(), CultureInfo.InvariantCulture);
                        SetBlockStructure(version); //Changement de la structure du fichier de licence
                        break;
                    }
                case BinaryBlockKind.LicenceInformations:
                    // This runs when LicenceInformations closes, after its level-5 children
                    // DomainDescription and Activities have closed, so both are already filled
                    // when they are attached below. ClientId, ApplicationName, ExpirationDate,
                    // ActivationRequired and ProviderClientId have no fallback.
                    _licence.ClientId = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _licence.ApplicationName = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    try
                    {
                        // An unknown kind name makes Enum.Parse throw ArgumentException, and a
                        // missing value makes Dequeue throw InvalidOperationException; both fall
                        // back to Individual.
                        _licence.ClientKind = (ClientKind)Enum.Parse(typeof(ClientKind), Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture));
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.ClientKind = ClientKind.Individual;
                    }
                    catch (ArgumentException)
                    {
                        _licence.ClientKind = ClientKind.Individual;
                    }
                    // Convert.ToDateTime turns a null value into DateTime.MinValue, which the next
                    // check maps to null.
                    _licence.ExpirationDate = Convert.ToDateTime(Values.Dequeue(), CultureInfo.InvariantCulture);
                    //initialisation des champs aux bonnes valeurs si absents
                    if (_licence.ExpirationDate == DateTime.MinValue)
                        _licence.ExpirationDate = null;
                    _licence.ActivationRequired = Convert.ToBoolean(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _licence.ProviderClientId = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    // From here on, every value sits in its own try block, so a shorter block
                    // still loads and each missing trailing field takes the default from its
                    // catch. For example, a block with eight values ends after LicenceId, which
                    // leaves IsDemo false, Country "fr", IsSecondaryLicence false, and Language
                    // and Product "". Only InvalidOperationException is caught, so a value of the
                    // wrong type still throws.
                    try
                    {
                        _licence.IsInternalLicence = Convert.ToBoolean(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        // Unlike the other flags here, a missing value defaults to true.
                        _licence.IsInternalLicence = true;
                    }
                    try
                    {
                        _licence.LicenceId = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.LicenceId = "55555";
                    }
                    try
                    {
                        _licence.IsDemo = Convert.ToBoolean(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.IsDemo = false;
                    }
                    try
                    {
                        _licence.Country = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.Country = "fr";
                    }
                    // Attaching the domain consumes no value, so it does not shift the Dequeue
                    // order of the fields that follow.
                    _licence.Domain = _domainDescription;
                    try
                    {
                        _licence.IsSecondaryLicence = Convert.ToBoolean(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.IsSecondaryLicence = false;
                    }
                    try
                    {
                        _licence.Language = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.Language = "";
                    }
                    try
                    {
                        _licence.Product = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.Product = "";
                    }
                    // Copies the activities gathered by Activity blocks into the licence.
                    // _activities is set when the mandatory Activities block opens.
                    foreach (Activity a in _activities)
                        _licence.Activities.Add(a);
                    break;
                case BinaryBlockKind.DomainDescription:
                    // Id first, then Name; Id must convert to an Int32.
                    _domainDescription.Id = Convert.ToInt32(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _domainDescription.Name = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    break;
                case BinaryBlockKind.Activity:
                    // Every Activity leaves its object in _activity for the Volume branch. It is
                    // added to the collection only when a collection exists.
                    _activity.Code = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    if (_activities != null)
                        _activities.Add(_activity);
                    break;
                case BinaryBlockKind.Activation:
                    // Five values in order: application, date, version, maximum authorized version
                    // and machine id. The version strings must parse as System.Version (for
                    // example "2.1.0"), and the machine id must be the 16-byte array the Guid
                    // constructor requires. There is no fallback here, so a malformed activation
                    // block throws.
                    _activation.Application = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _activation.Date = Convert.ToDateTime(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _activation.Version = new Version(Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture));
                    _activation.MaxAuthorizedVersion = new Version(Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture));
                    _activation.MachineId = new Guid((Byte[])Values.Dequeue());
                    // Only the last Activation block closed remains as LastActivation.
                    _licence.LastActivation = _activation;
                    break;
                case BinaryBlockKind.LockingData:
                    try
                    {
                        // If the date is missing, both locking fields are reset. The reason is
                        // then read in its own try, which meets the same empty queue and leaves it
                        // "".
                        _licence.LockingDate = Convert.ToDateTime(Values.Dequeue(), CultureInfo.InvariantCulture);
                        //initialisation des champs aux bonnes valeurs si absents
                        if (_licence.LockingDate == DateTime.MinValue)
                            _licence.LockingDate = null;
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.LockingDate = null;
                        _licence.LockingReason = "";
                    }
                    try
                    {
                        _licence.LockingReason = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.LockingReason = "";
                    }
                    break;
                case BinaryBlockKind.TermsOfUse:
                    try
                    {
                        // TermsOfUse, ActivationExpirationInformation and PeriodicVolumesReporting
                        // do not appear in the version 1 layout. When such a block closes, a
                        // missing value gives false or null.
                        _licence.AcceptedTermsOfUse=Convert.ToBoolean(Values.Dequeue(), CultureInfo.InvariantCulture);
                    }
                    catch(InvalidOperationException)
                    {
                        _licence.AcceptedTermsOfUse = false;
                    }
                    break;

                case BinaryBlockKind.ActivationExpirationInformation:
                    try
                    {
                        // This MinValue test goes through DateHelper with DateComparisonType.Date,
                        // unlike the == checks used for ExpirationDate and LockingDate.
                        _licence.ActivationExpirationDate = Convert.ToDateTime(Values.Dequeue(), CultureInfo.InvariantCulture);
                        //initialisation des champs aux bonnes valeurs si absents
                        if (DateHelper.IsEqualTo(_licence.ActivationExpirationDate, DateTime.MinValue, DateComparisonType.Date))
                            _licence.ActivationExpirationDate = null;
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.ActivationExpirationDate = null;
                    }
                    break;
                case BinaryBlockKind.Volume:
                    try
                    {
                        // Reads Code, then Value as an Int32, then takes the last activity read. A
                        // non-integer value (FormatException) or a missing one
                        // (InvalidOperationException) blanks the volume through SetEmptyVolume.
                        // Because Add comes last, that volume is not added: values "X" and "abc"
                        // set Code to "X", fail on Value, and end as "", 0, null.
                        _volume.Code = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                        _volume.Value = Convert.ToInt32(Values.Dequeue(), CultureInfo.InvariantCulture);
                        _volume.Activity = _activity;
                        _licence.Volumes.Add(_volume);
                    }
                    catch (FormatException)
                    {
                        SetEmptyVolume();
                    }
                    catch (InvalidOperationException)
                    {
                        SetEmptyVolume();
                    }
                    break;
                case BinaryBlockKind.PeriodicVolumesReporting:
                    try
                    {
                        _licence.PeriodicVolumesReportingExpirationDate = Convert.ToDateTime(Values.Dequeue(), CultureInfo.InvariantCulture);
                        //initialisation des champs aux bonnes valeurs si absents
                        if (DateHelper.IsEqualTo(_licence.PeriodicVolumesReportingExpirationDate, DateTime.MinValue, DateComparisonType.Date))
                            _licence.PeriodicVolumesReportingExpirationDate = null;
                    }
                    catch (InvalidOperationException)
                    {
                        _licence.PeriodicVolumesReportingExpirationDate = null;
                    }
                    break;
                case BinaryBlockKind.ImmutableData:
                    break;
                case BinaryBlockKind.MutableData:
                    break;
                case BinaryBlockKind.SignedData:
                    break;
                case BinaryBlockKind.CryptedData:
                    break;
                case BinaryBlockKind.Modules:
                    break;
                case BinaryBlockKind.ImmutableInternalLicenceInformation:
                    break;
                case BinaryBlockKind.MutableInternalLicenceInformation:
                    break;
                case BinaryBlockKind.Activities:
                    break;
                case BinaryBlockKind.Volumes:
                    break;
            }
            // Drops any values the branch above did not consume, so the next block starts from an
            // empty queue.
            Values.Clear();
            // The base closing logic runs only after this block's values are consumed and cleared.
            base.HandledBlock(kind, size);
        }

        private void SetEmptyVolume()
        {
            // Resets the current volume to an empty code, no activity and 0; it adds the volume
            // nowhere and removes it from nowhere.
            _volume.Code = "";
            _volume.Activity = null;
            _volume.Value = 0;
        }

        internal override void HandleValue(BinaryBlockKind kind, object value)
        {
            // All the work is done by the base call; the switch has no effect for any kind.
            base.HandleValue(kind, value);
            switch (kind)
            {
                case BinaryBlockKind.Modules:
                    break;
                case BinaryBlockKind.Module:
                    break;
                case BinaryBlockKind.Volumes:
                    break;
                case BinaryBlockKind.Volume:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Lit le fichier de licence disponible dans le flux
        /// </summary>
        /// <returns></returns>
        internal InstalledLicence Read()
        {
            // The licence must exist before Parse, because HandledBlock writes into it as blocks
            // close; each call starts from a new one.
            _licence = new InstalledLicence();
            Parse();

            return _licence;
        }
    }
}
