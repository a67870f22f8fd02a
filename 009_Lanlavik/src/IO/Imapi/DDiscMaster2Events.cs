using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Lanlavik.IO.Imapi
{
	/// <summary>Defines the methods that the <see cref="MsftDiscMaster2"/> calls to notify you that a device was added or removed</summary>
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	[Guid("27354131-7F64-5B0F-8F00-5D77AFBE261E")]
	public interface DDiscMaster2Events
	{
		/// <summary>Notifies you that a device has been added.</summary>
		/// <param name="sender">This is reserved and is not used.</param>
		/// <param name="uniqueId">The unique identifier of the device that was added</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(256)]
		void NotifyDeviceAdded([In][MarshalAs(UnmanagedType.IDispatch)] object sender, string uniqueId);

		/// <summary>Notifies you that a device has been removed.</summary>
		/// <param name="sender">This is reserved and is not used.</param>
		/// <param name="uniqueId">The unique identifier of the device that was removed.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(257)]
		void NotifyDeviceRemoved([In][MarshalAs(UnmanagedType.IDispatch)] object sender, string uniqueId);
	}
}
