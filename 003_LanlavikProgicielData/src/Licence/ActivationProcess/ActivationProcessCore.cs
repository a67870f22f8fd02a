using System;
using System.Text;
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using System.IO;
using Lanlavik.Globalization;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// Instantiates an ActivationProcess class in order to activate a licence
    /// </summary>
    public class ActivationProcessCore : IActivationProvider
    {
        /// <summary>
        /// Execution data to be passed to the process
        /// </summary>
        private IActivationProcessCoreData Data
        {
            get;
            set;
        }

        private InstallKey _installKey = null;

        private ActivationKey _activationKey = null;

        private bool _willUseTolerance = false;

        private bool _activationOnNewMachine = false;

        private int _numberOfPreviousActivation = 0;

        /// <summary>
        /// Throws on null data. The step is set to Activating at construction, before
        /// ActivateLicence runs.
        /// </summary>
        public ActivationProcessCore(IActivationProcessCoreData data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            this.Data = data;
            this.Data.CurrentStep = ProtectionStep.Activating;
        }
        //licenceId & machineId must be assigned, because activation process activates a unique licenceId for a unique machineId
        public void ActivateLicence()
        {
            //State #1 : init stage
            //machineId is assigned
            //this.Data.InstalledLicence is assigned
            _installKey = new InstallKey(Convert.ToInt32(this.Data.InstalledLicence.LicenceId, CultureInfo.InvariantCulture), this.Data.MachineId, this.Data.ApplicationVersion);

            // Offline, the user interface provider is always called. Online, it is called only
            // when activation is mandatory; otherwise an automated activation is tried.
            if (this.Data.IsConnected)
            {
                byte[] machHash = _installKey.MachineIdHash;
                //WebServices enabled
                //WS->GetActivationKey
                if (this.Data.ActivationRequired == ActivationRequired.Mandatory)
                {
                    //Prevent the user he has to activate the application
                    //State #2 : in the User Interface
                    this.Data.LicenceInputProvider.Activation(this);
                    //State #3 : Activation call      
                }
                else
                {
                    // Failures of the automated attempt are only traced, never rethrown, so
                    // ActivateLicence returns normally and the licence stays unactivated.
                    try
                    {
                        BusinessResult br;
                        //Can be activate Automatically
                        if (AutomatedActivation(out br))
                        {
                            //Global activation achieve
                            //State #4 : finish
                        }
                        else
                        {
                            // AutomatedActivation also returns false with a successful result when
                            // the hashes differ; in that case nothing is traced.
                            if (!br.IsSuccess)
                                Trace.WriteLine(br.GetAllViolationMessages());
                        }
                    }
                    catch (Exception err)
                    {
                        string notificationMessage = FrameworkResources.Instance.GetString("Licence.Licence.AutomaticActivationFailed", err.Message, err.StackTrace);
                        Trace.WriteLine(notificationMessage);
                    }
                }
            }
            else
            {
                //protection will inform the user he has to activate the application
                //State #2 : in the User Interface
                this.Data.LicenceInputProvider.Activation(this);
                //State #3 : Activation call               
                //State #4 : Global process finish
            }
        }

        /// <summary>
        /// Records the activation and clears ActivationExpirationDate, so the deadline set by
        /// SetActivationExpirationDate no longer applies, then saves the licence.
        /// </summary>
        private void UpdateLicenceWithActivationData(ActivationKey activationKey)
        {
            Lanlavik.Progiciel.Data.Licence.Activation activation = new Lanlavik.Progiciel.Data.Licence.Activation();
            activation.Application = this.Data.InstalledLicence.ApplicationName;
            activation.Date = this.Data.SystemDate;
            activation.MachineId = this.Data.MachineId;
            activation.MaxAuthorizedVersion = activationKey.MaxAuthorizedVersion;
            activation.Version = _installKey.ApplicationVersion;
            this.Data.InstalledLicence.LastActivation = activation;
            this.Data.InstalledLicence.ActivationExpirationDate = null;
            this.Data.SaveLicence(this.Data.InstalledLicence);
        }

        private bool AutomatedActivation(out BusinessResult br)
        {
            br = new BusinessResult();
            Stream licenceStream;
            BusinessResult tempResult;
            // The service can return a licence stream together with the key; the stream may be
            // null.
            byte[] binaryActivationKey = this.Data.GetActivationKey(_installKey.Key(), out licenceStream, out tempResult);
            if (licenceStream != null)
            {
                // Copied into a MemoryStream and rewound so InstallLicence reads from the start.
                // The licence is installed before tempResult is checked, so it is installed even
                // if key retrieval reported errors.
                MemoryStream licenceMemoryStream = new MemoryStream();
                Lanlavik.IO.StreamHelper.CopyStream(licenceStream, licenceMemoryStream);
                licenceMemoryStream.Seek(0, SeekOrigin.Begin);
                BusinessResult br2 = this.Data.InstallLicence(licenceMemoryStream);
                if (!br2.IsSuccess)
                {
                    br.Merge(br2);
                    return false;
                }
            }
            if (!tempResult.IsSuccess)
            {
                br.Merge(tempResult);
                return false;
            }
            else
            {
                ActivationKey acptemp1;
                // The received key is decoded, then rebuilt from the local install key with the
                // decoded fields; the hashes match only when the key was issued for this licence
                // id and this machine hash.
                BaseKey.GetKey<ActivationKey>(out acptemp1, binaryActivationKey);

                ActivationKey acptemp2 = new ActivationKey(_installKey, acptemp1.MaxAuthorizedVersion, acptemp1.AllMachinesActivated, acptemp1.ExpirationDate);
                if (BaseKey.CompareByteArrays(acptemp1.ActivationKeyHash, acptemp2.ActivationKeyHash))
                {
                    UpdateLicenceWithActivationData(acptemp1);
                    return true;
                }
                else
                    return false;
            }
        }

        //should only be called for a valid licence
        public void SetActivationExpirationDate()
        {
            // Applies only when activation is mandatory and sets the deadline once: an existing
            // date is never moved, so repeated calls do not extend it. Example: SystemDate 1 March
            // with WarningDelayBeforeActivation 15 gives 16 March.
            if (this.Data.ActivationRequired == ActivationRequired.Mandatory)
            {
                if (!this.Data.InstalledLicence.ActivationExpirationDate.HasValue)
                {
                    this.Data.InstalledLicence.ActivationExpirationDate = this.Data.SystemDate.AddDays(this.Data.WarningDelayBeforeActivation);
                    this.Data.SaveLicence(this.Data.InstalledLicence);
                }
            }
        }
        #region IActivationProvider Members

        public DateTime? ActivationExpirationDate
        {
            get
            {
                return this.Data.InstalledLicence.ActivationExpirationDate;
            }
        }
        public int NumberOfPreviousActivations
        {
            get
            {
                return _numberOfPreviousActivation;
            }
        }
        /// <summary>
        /// Always 0.
        /// </summary>
        public int TotalLicenceNumber
        {
            get
            {
                return 0;
            }
        }

        public bool IsConnected
        {
            get
            {
                return this.Data.IsConnected;
            }
        }

        public byte[] InstallKey
        {
            get
            {
                return _installKey.Key();
            }
        }

        public byte[] ActivationKey
        {
            get
            {
                // Null until a key has been assigned through the setter.
                if (_activationKey == null)
                    return null;
                return _activationKey.Key();
            }
            set
            {
                // Replaces the stored key with the decoded value; its hash is not checked here.
                BaseKey.GetKey(out _activationKey, value);
            }
        }

        public string[] ToStrings(byte[] key)
        {
            return BaseKey.ToStrings(key);
        }

        public byte[] FromString(params string[] keyParts)
        {
            return BaseKey.FromStrings(keyParts);
        }

        public bool CheckActivationKey(byte[] activationKey)
        {
            //ne vérifie pas les inputs de la clé, mais le contenu (régles métier)
            return BaseKey.Check(activationKey);
        }

        /// <summary>
        /// Reads the flag from the given key, unlike the overload without parameters, which returns
        /// the value stored by CheckRemainingActivableMachine.
        /// </summary>
        public bool CheckwillUseTolerance(byte[] activationKey)
        {
            return Lanlavik.Progiciel.Data.Licence.ActivationProcess.ActivationKey.CheckWillUseTolerance(activationKey);
        }

        public bool CheckwillUseTolerance()
        {
            // False until CheckRemainingActivableMachine has run.
            return _willUseTolerance;
        }

        /// <summary>
        /// Activates the licence but does not update the number of machines attached to the key
        /// BE CAREFUL 
        ///    ACTIVATE :
        ///       without pervious activation : just activate the application
        ///       with previous activation :
        ///           AllValid     user surely used automated process
        ///           FailedOnce   user surely used manual process
        ///           FailedTwice  user surely used manual process
        /// </summary>
        /// <param name="key">An activation key obtained after a call to GetActivationKey by the client application</param>
        public bool Activate(byte[] key, out BusinessResult br)
        {
            // Same hash check as the automated path; on a mismatch the licence is left unchanged
            // and the result carries an error.
            ActivationKey acptemp;
            BaseKey.GetKey(out acptemp, key);
            ActivationKey acptemp2 = new ActivationKey(_installKey, acptemp.MaxAuthorizedVersion, acptemp.AllMachinesActivated, acptemp.ExpirationDate);
            if (BaseKey.CompareByteArrays(acptemp.ActivationKeyHash, acptemp2.ActivationKeyHash))
            {
                //SECOND KEY PATTERN HACKER MINDSET "PATCH"
                //A hack can modify user key if the hacker can decompile executable modify and recompile it. The semantic of the condition if (acptemp.ActivationKeyHash == acptemp2.ActivationKeyHash) can be modified
                UpdateLicenceWithActivationData(acptemp);
                br = new BusinessResult();
                return true;
            }
            else
            {
                br = new BusinessResult();
                br.AddError(FrameworkBusinessErrorKinds.ProtectionRef.TechnicalIsaLicenceError, "Licence.Licence.ActivationKeyMachineMismatch");
                return false;
            }
        }

        public bool Activate(out BusinessResult br)
        {
            br = new BusinessResult();
            BusinessResult br2;
            // A hash mismatch returns false with an empty result; a false return with errors means
            // retrieval or licence installation failed.
            bool result = AutomatedActivation(out br2);
            if (!br2.IsSuccess)
            {
                br.Merge(br2);
                return false;
            }
            return result;
        }

        /// <summary>
        /// Uses the installed licence's id with the machine hash decoded from the given install
        /// key. The out values are stored in fields read later by NumberOfPreviousActivations and
        /// CheckwillUseTolerance(). Errors are merged, but the provider's return value is passed
        /// through unchanged.
        /// </summary>
        public bool CheckRemainingActivableMachine(byte[] installKey, out BusinessResult br)
        {
            br = new BusinessResult();
            BusinessResult br2;
            InstallKey ik;
            BaseKey.GetKey(out ik, installKey);
            bool value = this.Data.CheckRemainingActivableMachine(this.Data.InstalledLicence.LicenceId, ik.MachineIdHash, out _activationOnNewMachine, out _willUseTolerance, out _numberOfPreviousActivation, out br2);
            if (!br2.IsSuccess)
            {
                br.Merge(br2);
            }
            return value;
        }
        #endregion
    }
}
