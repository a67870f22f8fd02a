using System;
using System.IO;

namespace Lanlavik.IO.Imapi
{
	/// <summary>
	/// Gravure par le service Windows IMAPI2 (objets COM appelés par leur nom) ; la création échoue sur une machine
	/// sans IMAPI2, et <see cref="BurningManager.Burning"/> reste alors <c>null</c>.
	/// </summary>
	public sealed class BurningImapiV2 : BurningBase
	{
		public BurningImapiV2()
		{
			dynamic master = Create("IMAPI2.MsftDiscMaster2");
			if (!master.IsSupportedEnvironment)
			{
				throw new NotSupportedException("IMAPI2: no supported recorder on this machine.");
			}
		}

		public override bool IsBurnableMedia(string driveRoot)
		{
			return FindRecorder(driveRoot) != null;
		}

		public override void DetectMedia(string driveRoot)
		{
			CurrentMedia = IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN;
			CurrentTotalDiscSize = 0;
			IsRewritable = false;
			dynamic recorder = FindRecorder(driveRoot);
			if (recorder == null)
			{
				return;
			}
			dynamic format = Create("IMAPI2.MsftDiscFormat2Data");
			if (!format.IsRecorderSupported(recorder) || !format.IsCurrentMediaSupported(recorder))
			{
				return;
			}
			format.Recorder = recorder;
			CurrentMedia = (IMAPI_MEDIA_PHYSICAL_TYPE)(int)format.CurrentPhysicalMediaType;
			CurrentTotalDiscSize = FileItem.SectorSize * (long)format.FreeSectorsOnMedia;
			switch (CurrentMedia)
			{
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDRW:
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDRAM:
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW:
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHRW:
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW_DUALLAYER:
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_BDRE:
					IsRewritable = true;
					break;
			}
		}

		protected override void Burn(string driveRoot, bool verifyMedium, Action<int, string> progress)
		{
			dynamic recorder = FindRecorder(driveRoot);
			if (recorder == null)
			{
				throw new IOException("No recorder at " + driveRoot);
			}
			progress(0, "Image");
			dynamic image = Create("IMAPI2FS.MsftFileSystemImage");
			image.ChooseImageDefaults(recorder);
			image.FileSystemsToCreate = (int)(FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet);
			var root = new FsiDirectory(image.Root);
			foreach (IMediaItem item in MediaItems)
			{
				if (!item.AddToFileSystem(root))
				{
					throw new IOException("Can't add " + item.Path + " to the disc image.");
				}
			}
			dynamic result = image.CreateResultImage();

			progress(10, "Write");
			dynamic format = Create("IMAPI2.MsftDiscFormat2Data");
			format.Recorder = recorder;
			format.ClientName = "Lanlavik";
			format.ForceMediaToBeClosed = true;
			recorder.AcquireExclusiveAccess(true, "Lanlavik");
			try
			{
				format.Write(result.ImageStream);
			}
			finally
			{
				recorder.ReleaseExclusiveAccess();
			}
			if (verifyMedium)
			{
				DetectMedia(driveRoot);
			}
			progress(100, "End");
		}

		private static dynamic FindRecorder(string driveRoot)
		{
			if (string.IsNullOrEmpty(driveRoot))
			{
				return null;
			}
			string root = Path.GetPathRoot(driveRoot).TrimEnd('\\');
			dynamic master = Create("IMAPI2.MsftDiscMaster2");
			foreach (string uniqueId in master)
			{
				dynamic recorder = Create("IMAPI2.MsftDiscRecorder2");
				recorder.InitializeDiscRecorder(uniqueId);
				foreach (string volume in recorder.VolumePathNames)
				{
					if (string.Equals(volume.TrimEnd('\\'), root, StringComparison.OrdinalIgnoreCase))
					{
						return recorder;
					}
				}
			}
			return null;
		}

		private static dynamic Create(string progId)
		{
			return Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
		}

		/// <summary>The root folder of the image, called by name.</summary>
		private sealed class FsiDirectory : IFsiDirectoryItem
		{
			private readonly dynamic _item;

			public FsiDirectory(object item) { _item = item; }

			public string Name => _item.Name;
			public string FullPath => _item.FullPath;
			public DateTime CreationTime { get => _item.CreationTime; set => _item.CreationTime = value; }
			public DateTime LastAccessedTime { get => _item.LastAccessedTime; set => _item.LastAccessedTime = value; }
			public DateTime LastModifiedTime { get => _item.LastModifiedTime; set => _item.LastModifiedTime = value; }
			public bool IsHidden { get => _item.IsHidden; set => _item.IsHidden = value; }
			public string FileSystemName(FsiFileSystems fileSystem) => _item.FileSystemName(fileSystem);
			public string FileSystemPath(FsiFileSystems fileSystem) => _item.FileSystemPath(fileSystem);
			public void AddFile(string path, System.Runtime.InteropServices.ComTypes.IStream fileData) => _item.AddFile(path, fileData);
			public void AddTree(string sourceDirectory, bool includeBaseDirectory) => _item.AddTree(sourceDirectory, includeBaseDirectory);
		}
	}
}
