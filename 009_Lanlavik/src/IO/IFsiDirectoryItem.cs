using System.Runtime.InteropServices;

namespace Lanlavik.IO
{
	/// <summary>A folder of the new file system image, to which files and folder trees are added.</summary>
	[Guid("2C941FDC-975B-59BE-A960-9A2A262853A5")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface IFsiDirectoryItem : IFsiItem
	{
		/// <summary>Adds a file, with the content of the stream, under this folder.</summary>
		void AddFile(string path, System.Runtime.InteropServices.ComTypes.IStream fileData);

		/// <summary>Adds the content of a folder of the disk under this folder (with the folder itself when asked).</summary>
		void AddTree(string sourceDirectory, bool includeBaseDirectory);
	}
}
