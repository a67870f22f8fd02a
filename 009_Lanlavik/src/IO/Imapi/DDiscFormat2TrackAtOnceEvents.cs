using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Lanlavik.IO.Imapi
{
	/// <summary>Defines the methods implemented by the clients of <see cref="DiscFormat2TrackAtOnce"/>'s AddAudioTrack method to receive feedback about the operation.</summary>
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	[Guid("2735413F-7F64-5B0F-8F00-5D77AFBE261E")]
	public interface DDiscFormat2TrackAtOnceEvents
	{
		/// <summary>Provides the operation status.</summary>
		/// <param name="sender">This is reserved and is not used.</param>
		/// <param name="progress">Provides a reference to an IWriteEngine2EventArgs interface, which the caller must use to retrieve status and progress information.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(512)]
		void Update([In][MarshalAs(UnmanagedType.IDispatch)] object sender, [In][MarshalAs(UnmanagedType.IDispatch)] object progress);
	}
}
