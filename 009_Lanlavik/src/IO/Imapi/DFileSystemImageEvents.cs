using System;
using Lanlavik.IO;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Lanlavik.IO.Imapi
{
	/// <summary>Defines the methods implemented by the clients of <see cref="FileSystemImage"/>'s <see cref="IFileSystemImage.CreateResultImage"/> method to receive feedback about the operation.</summary>
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	[ComImport]
	[Guid("2C941FDF-975B-59BE-A960-9A2A262853A5")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface DFileSystemImageEvents
	{
		/// <summary>Provides file import progress information.</summary>
		/// <param name="sender">Represents an IFileSystemImage object.</param>
		/// <param name="currentFile">The current file name.</param>
		/// <param name="copiedSectors">The total number of sectors copied so far.</param>
		/// <param name="totalSectors">The estimated number total sectors that will be copied.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(256)]
		void Update([In][MarshalAs(UnmanagedType.IDispatch)] object sender, string currentFile, [In] int copiedSectors, [In] int totalSectors);
	}

	[ComVisible(false)]
	[ComEventInterface(typeof(DFileSystemImageEvents), typeof(DFileSystemImage_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	public interface DFileSystemImage_Event
	{
		event DFileSystemImage_EventHandler Update;
	}
}
