using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Lanlavik.IO
{
	/// <summary>Provides methods to enumerate the collection of IFsiItemobjects.</summary>
	[Guid("2C941FDA-975B-59BE-A960-9A2A262853A5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumFsiItems
	{
		//
		// Resumen:
		//     psiItems.RemoteNext method. This method is provided for of the purpose that allows
		//     retrieving several items at one time without a buffer over run attack.
		//
		// Parámetros:
		//   celt:
		//     Specifies the number of items to retrieve.
		//
		//   rgelt:
		//     Pointer to an IFileSystemImageResult object.
		//
		//   pceltFetched:
		//     Pointer to a memory buffer that receives the count of items retrieved. It can
		//     be NULL for celt equal to one but shall point to a valid buffer, if celt is
		//     greater than one.
		void RemoteNext(uint celt, out IFsiItem rgelt, out uint pceltFetched);
		//
		// Resumen:
		//     Skip Method.
		//
		// Parámetros:
		//   celt:
		//     Number of items to skip.
		void Skip(uint celt);
		//
		// Resumen:
		//     Reset Method.
		void Reset();
		//
		// Resumen:
		//     Clone Method.
		//
		// Parámetros:
		//   ppEnum:
		//     Pointer to a new enumerator object.
		void Clone(out IEnumFsiItems ppEnum);
	}
}
