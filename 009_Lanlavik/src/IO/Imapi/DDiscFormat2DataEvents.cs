using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Lanlavik.IO.Imapi
{
	/// <summary>Defines the methods implemented by the clients of <see cref="DiscFormat2Data"/>'s <see cref="IDiscFormat2Data.Write"/>method to receive feedback about the operation.</summary>
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	[ComImport]
	[Guid("2735413C-7F64-5B0F-8F00-5D77AFBE261E")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface DDiscFormat2DataEvents
	{
		/// <summary>Provides the operation status.</summary>
		/// <param name="sender">Sender object. This parameter can be used to pass back the IDiscFormat2Data interface..</param>
		/// <param name="progress">Provides a reference to the IWriteEngine2EventArgs interface, which the caller must use to retrieve status and progress information.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(512)]
		void Update([In][MarshalAs(UnmanagedType.IDispatch)] object sender, [In][MarshalAs(UnmanagedType.IDispatch)] object progress);
	}
}
