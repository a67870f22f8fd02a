using System;
using Lanlavik.IO;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Lanlavik.IO.Imapi
{
	/// <summary>Defines the members that clients of the <see cref="FileSystemImage.ImportFileSystem"/> method (that provides no status interface) use to receive feedback.</summary>
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	[ComImport]
	[Guid("D25C30F9-4087-4366-9E24-E55BE286424B")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface DFileSystemImageImportEvents
	{
		/// <summary>Provides the operation status.</summary>
		/// <param name="sender">Represents an IFileSystemImage object.</param>
		/// <param name="fileSystem">Represents an ImportFileSystems member.</param>
		/// <param name="currentItem">The current file name.</param>
		/// <param name="importedDirectoryItems">The number of directory items imported so far.</param>
		/// <param name="totalDirectoryItems">The total number of directory items.</param>
		/// <param name="importedFileItems">The number of files so far.</param>
		/// <param name="totalFileItems">The total number of files.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(257)]
		void UpdateImport([In][MarshalAs(UnmanagedType.IDispatch)] object sender, Lanlavik.IO.FsiFileSystems fileSystem, string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems);
	}

	[ComVisible(false)]
	[ComEventInterface(typeof(DFileSystemImageImportEvents), typeof(DFileSystemImageImport_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	public interface DFileSystemImageImport_Event
	{
		event DFileSystemImageImport_EventHandler UpdateImport;
	}
}
