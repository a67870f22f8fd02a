using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Lanlavik.IO.Imapi
{
	/// <summary>Defines the methods that the <see cref="DiscFormat2Erase"/> implements and the caller must call to receive progress notifications and report the overall progress. Use the <see cref="DiscFormat2EraseEvents"/> class to define the function the <see cref="DiscFormat2Erase"/> should call when progress occurs.Defines the methods that the <see cref="DiscFormat2Erase"/> implements and the caller must call to receive progress notifications and report the overall progress</summary>
	[GeneratedCode("Visual Studio 2008 EDMX Tool", "9.0")]
	[ComImport]
	[Guid("2735413A-7F64-5B0F-8F00-5D77AFBE261E")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface DDiscFormat2EraseEvents
	{
		/// <summary>Provides the operation status.</summary>
		/// <param name="sender">This is reserved and is not used.</param>
		/// <param name="elapsedSeconds">The time, in seconds, that have elapsed since formatting began.</param>
		/// <param name="estimatedTotalSeconds">The estimated total time, in seconds, that formatting requires.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(512)]
		void Update([In][MarshalAs(UnmanagedType.IDispatch)] object sender, [In] int elapsedSeconds, [In] int estimatedTotalSeconds);
	}
}
