using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Lanlavik.IO
{
	/// <summary>Defines the properties of a file or folder in the new file system image</summary>
	[Guid("2C941FD9-975B-59BE-A960-9A2A262853A5")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface IFsiItem
	{
		/// <summary>The name of the file or folder for the root, this property returns an empty string.</summary>
		[DispId(11)]
		string Name { get; }

		/// <summary>The absolute path to the file or folder for the root, this property returns an empty string.</summary>
		[DispId(12)]
		string FullPath { get; }

		/// <summary>Defines the creation time of a file or folder in the file system image.</summary>
		[DispId(13)]
		DateTime CreationTime { get; set; }

		/// <summary>Defines the last access time of a file or folder in the file system image.</summary>
		[DispId(14)]
		DateTime LastAccessedTime { get; set; }

		/// <summary>Defines the last modification time of a file or folder in the file system image.</summary>
		[DispId(15)]
		DateTime LastModifiedTime { get; set; }

		/// <summary>Idicates whether the file or folder in the file system image is hidden.</summary>
		[DispId(16)]
		bool IsHidden { get; set; }

		/// <summary>Returns the path to the file or folder in the specified file system.</summary>
		[DispId(17)]
		string FileSystemName(FsiFileSystems fileSystem);

		/// <summary>Returns a file or folder to the directory in the file system.</summary>
		[DispId(18)]
		string FileSystemPath(FsiFileSystems fileSystem);
	}
}
