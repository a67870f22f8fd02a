namespace Lanlavik.IO.Imapi
{
using System.Runtime.InteropServices;

[ComImport()]
[TypeLibTypeAttribute(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
[GuidAttribute("27354136-7F64-5B0F-8F00-5D77AFBE261E")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("Visual Studio 2008 EDMX Tool", "9.0")]
public interface IWriteEngine2EventArgs
{

	[DispIdAttribute(256)]
	int StartLba
	{
		get;
	}

	[DispIdAttribute(257)]
	int SectorCount
	{
		get;
	}

	[DispIdAttribute(258)]
	int LastReadLba
	{
		get;
	}

	[DispIdAttribute(259)]
	int LastWrittenLba
	{
		get;
	}

	[DispIdAttribute(262)]
	int TotalSystemBuffer
	{
		get;
	}

	[DispIdAttribute(263)]
	int UsedSystemBuffer
	{
		get;
	}

	[DispIdAttribute(264)]
	int FreeSystemBuffer
	{
		get;
	}
}
}
