/*
 * Burns discs through the IMAPI2 COM servers, all reached as dynamic objects. The constructor
 * refuses to run unless the system is Windows NT and the disc master ProgID is registered.
 * FindRecorder maps a drive letter to a recorder by scanning every recorder's volume paths.
 * IsBurnableMedia, DetectMedia and BurnOn each start from it. BurnOn builds an ISO9660 and Joliet
 * image from the inherited Items and writes it on a background task. It reports only through the
 * progress, error and burned callbacks.
 */
using System;
using System.Threading.Tasks;

namespace Lanlavik.IO.Imapi
{
    /// <summary>
    /// The disc burner of Windows (IMAPI2 COM servers, reached through late binding). Off Windows it cannot be made
    /// (PlatformNotSupportedException), and BurningManager then gives no burner.
    /// </summary>
    public class BurningImapiV2 : BurningBase
    {
        /// <summary>
        /// The same name goes to the data format and to the exclusive access request.
        /// </summary>
        private const string ClientName = "Lanlavik";

        public BurningImapiV2()
        {
            // Both checks must pass; otherwise the throw means no instance of this burner is ever
            // made.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Type.GetTypeFromProgID("IMAPI2.MsftDiscMaster2") == null)
            {
                throw new PlatformNotSupportedException("IMAPI2 is not available on this system.");
            }
        }

        private static dynamic Create(string progId)
        {
            // Passing true makes an unregistered ProgID throw here instead of giving a null type.
            return Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
        }

        /// <summary>
        /// The recorder whose volume is the drive ("E:\"); null when the drive is no burner.
        /// </summary>
        private static dynamic FindRecorder(string drive)
        {
            // Trims and uppercases the drive, so "e:\" becomes "E:"; a null drive becomes empty
            // and matches no volume.
            string letter = (drive ?? string.Empty).TrimEnd('\\', '/').ToUpperInvariant();
            dynamic discMaster = Create("IMAPI2.MsftDiscMaster2");
            // The disc master enumerates the unique id of each recorder on the system.
            foreach (string uniqueId in discMaster)
            {
                dynamic recorder = Create("IMAPI2.MsftDiscRecorder2");
                // A recorder must be initialized with its id before its VolumePathNames can be
                // read.
                recorder.InitializeDiscRecorder(uniqueId);
                foreach (string volume in recorder.VolumePathNames)
                {
                    // Separators are trimmed on both sides, so "E:\" and "E:" compare equal.
                    if (string.Equals(volume.TrimEnd('\\', '/'), letter, StringComparison.OrdinalIgnoreCase))
                    {
                        return recorder;
                    }
                }
            }

            return null;
        }

        public override bool IsBurnableMedia(string drive)
        {
            try
            {
                // Any exception from the COM calls is traced and turned into false.
                return FindRecorder(drive) != null;
            }
            catch (Exception exception)
            {
                Diagnostics.Trace.Write(exception, "BurningImapiV2.IsBurnableMedia", Diagnostics.TraceLevel.Verbose);
                return false;
            }
        }

        public override void DetectMedia(string drive)
        {
            // These are reset first, so each early return leaves unknown media, zero size and not
            // rewritable.
            CurrentMedia = IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN;
            CurrentTotalDiscSize = 0;
            IsRewritable = false;
            dynamic recorder = FindRecorder(drive);
            if (recorder == null)
            {
                return;
            }

            dynamic format = Create("IMAPI2.MsftDiscFormat2Data");
            // Both checks must pass before the recorder is given to the format.
            if (!format.IsRecorderSupported(recorder) || !format.IsCurrentMediaSupported(recorder))
            {
                return;
            }

            format.Recorder = recorder;
            CurrentMedia = (IMAPI_MEDIA_PHYSICAL_TYPE)(int)format.CurrentPhysicalMediaType;
            // The cast to long comes before the multiply, so a large sector count cannot overflow
            // int; the value is the free space, e.g. 1000 free sectors give 1000 × SectorSize
            // bytes.
            CurrentTotalDiscSize = (long)format.FreeSectorsOnMedia * MediaItemHelper.SectorSize;
            IsRewritable = CurrentMedia == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDRW
                || CurrentMedia == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW
                || CurrentMedia == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHRW
                || CurrentMedia == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDRAM
                || CurrentMedia == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_BDRE;
        }

        /// <summary>
        /// Builds the image of the listed items and writes it on a background thread; progress is reported at
        /// the start and the end.
        /// </summary>
        public override void BurnOn(string drive, bool verify)
        {
            // BurnOn returns at once; failures are caught inside the task and reported through the
            // callbacks, never thrown to the caller.
            Task.Run(() =>
            {
                try
                {
                    dynamic recorder = FindRecorder(drive);
                    if (recorder == null)
                    {
                        throw new InvalidOperationException("The drive " + drive + " is no burner.");
                    }

                    OnBurningProgress(new BurnData { Task = "Image", PercentComplete = 0 });
                    dynamic image = Create("IMAPI2FS.MsftFileSystemImage");
                    image.ChooseImageDefaults(recorder);
                    // The flags combine to 1 | 2 = 3, so both file systems are written.
                    image.FileSystemsToCreate = (int)(FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet);
                    foreach (IMediaItem item in Items)
                    {
                        // Each item adds its own files or folders under the image's root folder.
                        item.AddToFileSystem((IFsiDirectoryItem)image.Root);
                    }

                    dynamic format = Create("IMAPI2.MsftDiscFormat2Data");
                    format.Recorder = recorder;
                    format.ClientName = ClientName;
                    // The finally block releases exclusive access even when Write throws.
                    recorder.AcquireExclusiveAccess(true, ClientName);
                    try
                    {
                        format.Write(image.CreateResultImage().ImageStream);
                    }
                    finally
                    {
                        recorder.ReleaseExclusiveAccess();
                    }

                    // Items are cleared only after a successful write, so after a failure they
                    // remain for another attempt.
                    Items.Clear();
                    OnBurningProgress(new BurnData { Task = "Write", PercentComplete = 100 });
                    OnBurned(0, null);
                }
                catch (Exception exception)
                {
                    // A failure is reported twice, as an action error and as a burn result of -1
                    // carrying the exception.
                    OnActionError(exception);
                    OnBurned(-1, exception);
                }
            });
        }
    }
}
