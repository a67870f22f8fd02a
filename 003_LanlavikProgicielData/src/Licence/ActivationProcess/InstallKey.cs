using System;
using BaseConverter=Lanlavik.BaseConverter;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// Class for encrypted install licence keys.
    /// </summary>
    /// <seealso cref="BaseKey"/>
    public class InstallKey : BaseKey
    {
        /// <summary>
        /// Two seeds give a two-byte hash, matching the two bytes reserved at offset 4 in ToArray.
        /// </summary>
        private static readonly int[] _machineIdHashSeed = { 77, 177 };

        private Guid _machineId;

        /// <summary>
        /// Initialize an instance of <see cref="InstallKey"/>
        /// </summary>
        /// <param name="licenceId">Licence identifier</param>
        /// <param name="machineId">Lock file identifier (corresponding local machine identifier)</param>
        /// <param name="applicationVersion">Version of the application for witch we request a licence</param>
        public InstallKey(int licenceId, Guid machineId, Version applicationVersion)
        {
            LicenceId = licenceId;
            MachineId = machineId;
            ApplicationVersion = applicationVersion;
        }

        /// <summary>
        /// Used by BaseKey.GetKey. MachineIdHash stays null until MachineId is set or FromArray
        /// runs, so ToArray would fail before then.
        /// </summary>
        public InstallKey(){}

        /// <summary>
        /// License identifier
        /// </summary>
        public int LicenceId { get; set; }

        /// <summary>
        /// Lock file identifier : identifer witch must be on local computeur
        /// </summary>
        public Guid MachineId
        {
            get
            {
                return _machineId;
            }
            set
            {
                _machineId = value;
                // Setting MachineId always refreshes the hash. Assigning MachineIdHash directly
                // does not change MachineId.
                MachineIdHash = ComputeMachineHash(MachineId);
            }
        }

        /// <summary>
        /// Version of the application for witch we request a licence
        /// </summary>
        public Version ApplicationVersion { get; set; }


        /// <summary>
        /// Empreinte du lockfile courant
        /// </summary>
        public byte[] MachineIdHash { get; set; }

        /// <summary>
        /// Retourne une empreinte du guid passé en paramètre
        /// </summary>
        /// <param name="idMachine">Guid to hash</param>
        /// <returns>Hashed passed Guid</returns>
        internal static byte[] ComputeMachineHash(Guid idMachine)
        {
            return new PearsonHash().ComputeHash(idMachine.ToByteArray(), _machineIdHashSeed);
        }

        #region BaseKey

        protected override byte[] ToArray()
        {
            // Layout: bytes 0 to 3 LicenceId (BitConverter order), 4 to 5 machine hash, 6 to 8
            // encoded version. Byte 9 is left for the control byte written by Key. Only bytes 0 to
            // 7 are encrypted by CryptKey.
            var key = new byte[10];
            var licenceId = BitConverter.GetBytes(LicenceId);
            licenceId.CopyTo(key, 0);
            MachineIdHash.CopyTo(key, 4);
            var licenceVersion = EncodeVersion(ApplicationVersion);
            licenceVersion.CopyTo(key, 6);
            return key;
        }

        /// <summary>
        /// Mirrors the ToArray layout. Only the machine hash is restored, so MachineId keeps its
        /// default value.
        /// </summary>
        protected override void FromArray(byte[] key)
        {
            LicenceId = BitConverter.ToInt32(key, 0);
            MachineIdHash = new byte[2];
            Array.Copy(key, 4, MachineIdHash, 0, 2);
            var data = new byte[3];
            Array.Copy(key, 6, data, 0, 3);
            ApplicationVersion = DecodeVersion(data);
        }

        #endregion
    }
}
