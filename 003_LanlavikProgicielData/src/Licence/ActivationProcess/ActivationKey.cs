using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// 10 octets
    /// Octets 0 à 2 : version maximale autorisée
    /// Octets 3 à 4 : date d'expiration (si hors ligne) et booléen AllMachinesActivated
    /// Octets 5 à 8 : hash d'activation (calculé avec la version, les flags, l'Id Licence et le Machine Hash)
    /// </summary>
    public class ActivationKey : BaseKey
    {
        /// <summary>
        /// La graine finale a été définie de manière aléatoire
        /// </summary>
        private readonly int[] _activationKeyHashSeed = new int[] { 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Builds the key from the install key's licence id and machine hash, and fills
        /// ActivationKeyHash through InternalToArray, so that two keys built from the same inputs
        /// carry the same hash.
        /// </summary>
        public ActivationKey(InstallKey installKey, System.Version maxAuthorizedVersion, bool allMachinesActivated, DateTime? expirationDate)
        {
            MaxAuthorizedVersion = maxAuthorizedVersion;
            AllMachinesActivated = allMachinesActivated;
            ExpirationDate = expirationDate;
            IdLicence = installKey.LicenceId;
            IdMachineHash = installKey.MachineIdHash;
            InternalToArray();
        }

        /// <summary>
        /// Leaves every property at its default value; they are set only through the setters or by
        /// FromArray.
        /// </summary>
        public ActivationKey()
            : base()
        {
        }

        public System.Version MaxAuthorizedVersion
        {
            get;
            set;
        }

        public bool AllMachinesActivated
        {
            get;
            set;
        }

        public DateTime? ExpirationDate
        {
            get;
            set;
        }

        private int IdLicence
        {
            get;
            set;
        }

        internal byte[] IdMachineHash
        {
            get;
            set;
        }

        internal byte[] ActivationKeyHash
        {
            get;
            set;
        }

        /// <summary>
        /// Only bytes 0 to 4 of partialKey (version and flags) are read, so passing a full key
        /// whose bytes 5 to 8 already hold a hash gives the same result as passing the key before
        /// the hash is written.
        /// </summary>
        internal byte[] ComputeActivationHash(byte[] partialKey)
        {
            byte[] computationKey = new byte[11];
            Array.Copy(partialKey, 0, computationKey, 0, 5);
            // BitConverter writes the licence id in the machine's byte order.
            System.BitConverter.GetBytes(IdLicence).CopyTo(computationKey, 6);
            IdMachineHash.CopyTo(computationKey, 9);
            return new PearsonHash().ComputeHash(computationKey, _activationKeyHashSeed);
        }

        private byte[] InternalToArray()
        {
            byte[] returnedValue = new byte[10];
            //bytes 0,1,2
            byte[] version = EncodeVersion(MaxAuthorizedVersion);
            version.CopyTo(returnedValue, 0);
            //bytes 3,4 ( 2 bytes : flags)
            BitVector32 flags = new BitVector32(); //init 0 
            // A section with a maximum of 0x4000 takes 15 bits (0 to 14), so the one-bit section
            // created after it lands on bit 15, the top bit of the two stored bytes.
            BitVector32.Section sectionShort = BitVector32.CreateSection((short)0x4000);
            BitVector32.Section section1 = BitVector32.CreateSection((short)0x01, sectionShort);
            BitVector32.Section section2 = BitVector32.CreateSection((short)0x01, sectionShort);
            // The BitVector32 indexer keeps only the low 15 bits of the encoded date; larger
            // values are cut, not rejected.
            flags[sectionShort] = EncodeDate(ExpirationDate);
            flags[section1] = 0;
            flags[section2] = Convert.ToInt16(AllMachinesActivated);
            //little indian convertion
            Array.Copy(BitConverter.GetBytes(flags.Data), 0, returnedValue, 3, 2);
            //bytes 5,6,7,8 : computed with Pearson. (The computed hash in final key depend on version/flags/licenceId/machineId inputs) : 
            //  Thus, user can not change any of these inputs in final key.
            //  FIRST KEY PATTERN HACKER MINDSET :
            //  A hacker legaly owning the system and the application executable can try to force computed pearson result. 
            byte[] hash = this.ComputeActivationHash(returnedValue);
            // Kept so that a received key can be compared with one rebuilt locally from the same
            // inputs.
            ActivationKeyHash = hash;
            hash.CopyTo(returnedValue, 5);
            return returnedValue;
        }

        protected override byte[] ToArray()
        {
            return InternalToArray();
        }

        protected override void FromArray(byte[] key)
        {
            //bytes 0,1,2
            byte[] versionValues = new byte[3];
            Array.Copy(key, 0, versionValues, 0, 3);
            MaxAuthorizedVersion = DecodeVersion(versionValues);
            //bytes 3,4 ( 2 bytes : flags)
            byte[] flagValues = new byte[2];
            Array.Copy(key, 3, flagValues, 0, 2);
            // When bit 15 is set the short is negative and sign extension fills the upper bits of
            // Data; the sections read only bits 0 to 15, so the decoded values are unaffected.
            BitVector32 flags = new BitVector32(System.BitConverter.ToInt16(flagValues, 0));
            // The sections must be created in the same order and with the same sizes as in
            // InternalToArray, or the fields are read from different bits.
            BitVector32.Section sectionShort = BitVector32.CreateSection((short)0x4000);
            BitVector32.Section section1 = BitVector32.CreateSection((short)0x01, sectionShort);
            BitVector32.Section section2 = BitVector32.CreateSection((short)0x01, sectionShort);
            ExpirationDate = DecodeDate((short)flags[sectionShort]);
            AllMachinesActivated = Convert.ToBoolean(flags[section2]);
            //bytes 5,6,7,8 : 
            byte[] activationHash = new byte[4];
            Array.Copy(key, 5, activationHash, 0, 4);
            // Only the stored hash is read here; it is not checked against the other bytes, so
            // callers compare it with a rebuilt key.
            ActivationKeyHash = activationHash;
        }

        /// <summary>
        /// Decodes the key only to read the AllMachinesActivated flag; the hash is not verified.
        /// </summary>
        public static bool CheckWillUseTolerance(byte[] binaryActivationKey)
        {
            ActivationKey ak;
            GetKey<ActivationKey>(out ak, binaryActivationKey);
            return ak.AllMachinesActivated;
        }
    }
}
