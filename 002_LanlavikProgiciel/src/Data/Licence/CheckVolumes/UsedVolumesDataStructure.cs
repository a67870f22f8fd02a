/*
 * Turns used-volume data into a nested, encrypted binary block layout and back again. Write nests
 * blocks in this order: a header holding the version, a mutable-data block, an encrypted block, an
 * information block, the volume list, one block per volume, and an optional activity block. The
 * resulting stream replaces the container's stream. Read rewinds that stream and hands it to
 * UsedVolumesDataReader. The reader builds objects as each block opens and fills them from the
 * queued values as each block closes, so values must be dequeued in exactly the order Write
 * emitted them.
 */
using System;
using System.Globalization;
using System.IO;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
    /// <summary>
    /// Container for used volumes file.
    /// </summary>
    internal class UsedVolumesDataContainer : DisposableBase
    {

        /// <summary>
        /// Written into the header and passed to the reader, which uses it to pick the block
        /// structure. Only version 1 is recognised, and any other value makes GetBlockStructure
        /// throw InvalidDataException.
        /// </summary>
        private readonly int VersionNumber = 1;
        /// <summary>
        /// Passed as the extra argument when the mutable-data block is opened in Write.
        /// </summary>
        private const int DynamicDataRefPos = 16;

        /// <summary>
        /// Holds the serialized bytes that Read parses. Write swaps in the writer's stream rather
        /// than writing into the existing one.
        /// </summary>
        private Stream _usedVolumesStream = null;

        /// <summary>
        /// Initializes a new instance of <see cref="UsedVolumesDataContainer"/> class.
        /// </summary>
        internal UsedVolumesDataContainer(Stream usedVolumesStream)
        {
            _usedVolumesStream = usedVolumesStream;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="UsedVolumesDataContainer"/> class.
        /// </summary>
        internal UsedVolumesDataContainer()
        {
            // Starts empty, so Read returns null until Write has been called.
            _usedVolumesStream = new MemoryStream();
        }

        public Stream UsedVolumesStream
        {
            get { return _usedVolumesStream; }
        }

        /// <summary>
        /// Write the <see cref="UsedVolumesData"/> in <see cref="UsedVolumesStream"/>.
        /// </summary>
        internal virtual void Write(UsedVolumesData usedVolumesData)
        {
            UsedVolumesDataWriter br = new UsedVolumesDataWriter();
            using (IO.BinaryBlock.BinaryBlock header = new IO.BinaryBlock.BinaryBlock(br, BinaryBlockKind.Header))
            {
                header.Write(VersionNumber);
                // The header holds two values, the format version followed by Int32.MaxValue.
                header.Write(Int32.MaxValue);
            }
            using (IO.BinaryBlock.BinaryBlock fixedBlock = new IO.BinaryBlock.BinaryBlock(br, BinaryBlockKind.MutableData, DynamicDataRefPos))
            {
                // Everything below this point is encrypted with the first key in the store. Read
                // gives the reader the whole key array instead.
                using (IO.BinaryBlock.BinaryBlock cryptedBlock = new CryptedBinaryBlock(fixedBlock, KeysStore<UsedVolumesData>.CryptingKeys[0].GetKey()))
                {
                    using (IO.BinaryBlock.BinaryBlock usedVolumesInformations = new IO.BinaryBlock.BinaryBlock(cryptedBlock, BinaryBlockKind.UsedVolumesInformations))
                    {
                        //-----------------------------
                        // Write used volume informations.
                        //-----------------------------
                        usedVolumesInformations.Write(usedVolumesData.LastCheck);
                        // The write order here and below is the reading contract: HandledBlock
                        // dequeues LastCheck and ExhaustedVolumes, then per volume Code, Value,
                        // Exhausted, ResourceId, ActivityResourceId and InstalledValue, in this
                        // exact sequence.
                        usedVolumesInformations.Write(usedVolumesData.ExhaustedVolumes);
                        using (IO.BinaryBlock.BinaryBlock usedVolumes = new IO.BinaryBlock.BinaryBlock(usedVolumesInformations, BinaryBlockKind.UsedVolumes))
                        {
                            foreach (UsedVolume volume in usedVolumesData.UsedVolumes)
                            {
                                using (IO.BinaryBlock.BinaryBlock usedVolume = new IO.BinaryBlock.BinaryBlock(usedVolumes, BinaryBlockKind.UsedVolume))
                                {
                                    usedVolume.Write(volume.Code);
                                    usedVolume.Write(volume.Value);
                                    usedVolume.Write(volume.Exhausted);
                                    usedVolume.Write(volume.ResourceId);
                                    usedVolume.Write(volume.ActivityResourceId);
                                    usedVolume.Write(volume.InstalledValue);
                                    //------------------------
                                    // Activity informations.
                                    //------------------------
                                    if (volume.Activity != null && !string.IsNullOrEmpty(volume.Activity.Code))
                                    {
                                        // The activity block is written only when the activity has
                                        // a non-empty code. Otherwise the reader leaves the
                                        // volume's Activity null.
                                        using (IO.BinaryBlock.BinaryBlock activity = new IO.BinaryBlock.BinaryBlock(usedVolume, BinaryBlockKind.Activity))
                                        {
                                            //-----------------------------
                                            // Write the activity code.
                                            //-----------------------------
                                            activity.Write(volume.Activity.Code);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Replaces the stream reference, so any stream passed to the constructor is no longer
            // read by this container afterwards.
            _usedVolumesStream = br.LicenceStream;
        }

        /// <summary>
        /// Read the <see cref="UsedVolumesData"/> from <see cref="UsedVolumesStream"/>.
        /// </summary>
        internal virtual UsedVolumesData Read()
        {
            // An empty stream means no data. CheckValidity treats the resulting null as having no
            // exhausted volumes.
            if (_usedVolumesStream.Length == 0)
            {
                return null;
            }
            else
            {
                // Rewinds first, because the stream may be positioned at its end, for example
                // right after it was filled.
                _usedVolumesStream.Seek(0, SeekOrigin.Begin);
                UsedVolumesDataReader rd = new UsedVolumesDataReader(_usedVolumesStream, VersionNumber);
                rd.CryptingKeys = KeysStore<UsedVolumesData>.CryptingKeys;

                // Any exception raised while parsing reaches the caller as a
                // LicenceFormatException.
                try
                {
                    return rd.Read();
                }
                catch
                {
                    throw new LicenceFormatException("TODO");
                }
            }
        }

        /// <summary>
        /// A null array is turned into an empty stream, so the call returns null rather than
        /// throwing.
        /// </summary>
        internal static UsedVolumesData Read(byte[] usedVolumesData)
        {
            MemoryStream stream;
            if (usedVolumesData != null)
                stream = new MemoryStream(usedVolumesData);
            else
                stream = new MemoryStream();
            stream.Seek(0, SeekOrigin.Begin);
            UsedVolumesDataContainer container = new UsedVolumesDataContainer(stream);
            return container.Read();
        }
    }

    /// <summary>
    /// Licence binary decoding.
    /// </summary>
    internal class UsedVolumesDataReader : StructuredBinaryBlockReader
    {

        private UsedVolumesData _usedVolumesData;
        private UsedVolumeCollection _usedVolumes;
        private UsedVolume _usedVolume;
        private Activity _activity;

        internal UsedVolumesDataReader(Stream stream, int versionNumber)
            : base(stream)
        {
            SetBlockStructure(versionNumber);
        }

        /// <summary>
        /// Levels give the nesting depth of each block kind and mirror what Write builds.
        /// UsedVolume and Activity are not mandatory, which lets a list with zero volumes, or a
        /// volume without an activity, parse.
        /// </summary>
        protected override BinaryBlockStructure[] GetBlockStructure(int version)
        {
            switch (version)
            {
                case 1:
                    return new BinaryBlockStructure[]
                    {
                        new BinaryBlockStructure { Level=1,Kind=BinaryBlockKind.Header,Mandatory=true},
                        new BinaryBlockStructure { Level=1,Kind=BinaryBlockKind.MutableData,Mandatory=true},

                        new BinaryBlockStructure { Level=2,Kind=BinaryBlockKind.CryptedData,Mandatory=true},

                        new BinaryBlockStructure { Level=3,Kind=BinaryBlockKind.UsedVolumesInformations,Mandatory=true},
                        new BinaryBlockStructure { Level=4,Kind=BinaryBlockKind.UsedVolumes,Mandatory=true},
                        new BinaryBlockStructure { Level=5, Kind=BinaryBlockKind.UsedVolume, Mandatory=false },
                        new BinaryBlockStructure { Level=6, Kind=BinaryBlockKind.Activity, Mandatory=false }
                    };

                default:
                    throw new InvalidDataException("Volumetries format unsupported");
            }
        }

        /// <summary>
        /// Runs when a block opens, after the base handling. It creates the object that the block's
        /// closing step will fill.
        /// </summary>
        internal override void HandlingBlock(BinaryBlockKind kind, int size)
        {
            base.HandlingBlock(kind, size);
            switch (kind)
            {
                case BinaryBlockKind.UsedVolumesInformations:
                    break;
                case BinaryBlockKind.UsedVolumes:
                    _usedVolumes = new UsedVolumeCollection();
                    break;
                case BinaryBlockKind.UsedVolume:
                    _usedVolume = new UsedVolume();
                    // Resets the activity so that a volume without an Activity block does not
                    // inherit the previous volume's activity.
                    _activity = null;
                    break;
                case BinaryBlockKind.Activity:
                    _activity = new Activity();
                    break;
            }
        }

        /// <summary>
        /// Runs when a block closes, so a nested Activity block is finished before its enclosing
        /// UsedVolume is. That is why _activity is complete when it is attached below.
        /// </summary>
        internal override void HandledBlock(BinaryBlockKind kind, int size)
        {
            switch (kind)
            {
                case BinaryBlockKind.UsedVolumesInformations:
                    _usedVolumesData.LastCheck = Convert.ToDateTime(Values.Dequeue(), CultureInfo.InvariantCulture);
                    object o = Values.Dequeue();
                    // ExhaustedVolumes is nullable, and a stored null stays null rather than
                    // becoming false.
                    if (o == null)
                        _usedVolumesData.ExhaustedVolumes = null;
                    else
                        _usedVolumesData.ExhaustedVolumes = Convert.ToBoolean(o, CultureInfo.InvariantCulture);
                    break;
                case BinaryBlockKind.UsedVolume:
                    _usedVolume.Code = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _usedVolume.Value = Convert.ToDouble(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _usedVolume.Exhausted = Convert.ToBoolean(Values.Dequeue(), CultureInfo.InvariantCulture);
                    // The last three volume values are read only if present, so a volume block
                    // carrying just Code, Value and Exhausted still parses and leaves the other
                    // properties at their defaults.
                    if (Values.Count > 0)
                        _usedVolume.ResourceId = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    if (Values.Count > 0)
                        _usedVolume.ActivityResourceId = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    if (Values.Count > 0)
                        _usedVolume.InstalledValue = Convert.ToDouble(Values.Dequeue(), CultureInfo.InvariantCulture);
                    _usedVolume.Activity = _activity;
                    _usedVolumesData.UsedVolumes.Add(_usedVolume);
                    break;
                case BinaryBlockKind.Activity:
                    _activity.Code = Convert.ToString(Values.Dequeue(), CultureInfo.InvariantCulture);
                    break;
            }
            // Clears the queue so that values left over from this block cannot be dequeued by the
            // next one.
            Values.Clear();
            base.HandledBlock(kind, size);
        }

        internal override void HandleValue(BinaryBlockKind kind, object value)
        {
            base.HandleValue(kind, value);
            switch (kind)
            {
                case BinaryBlockKind.UsedVolumesInformations:
                    break;
                case BinaryBlockKind.UsedVolumes:
                    break;
                case BinaryBlockKind.UsedVolume:
                    break;
                case BinaryBlockKind.Activity:
                    break;
            }
        }

        /// <summary>
        /// Licence reading.
        /// </summary>
        internal UsedVolumesData Read()
        {
            // A fresh result is created on each call. Parse drives the block callbacks, which fill
            // it in.
            _usedVolumesData = new UsedVolumesData();

            Parse();

            return _usedVolumesData;
        }
    }

    /// <summary>
    /// Licence binary encoding.
    /// </summary>
    internal class UsedVolumesDataWriter : BinaryBlockWriter
    {
        /// <summary>
        /// Initialize a new instance of <see cref="UsedVolumesDataWriter"/> class.
        /// </summary>
        public UsedVolumesDataWriter()
        {
        }
    }
}
