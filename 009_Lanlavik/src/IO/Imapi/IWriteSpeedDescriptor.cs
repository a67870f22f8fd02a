namespace Lanlavik.IO.Imapi
{
using System.Runtime.InteropServices;

[ComImport()]
[GuidAttribute("27354144-7F64-5B0F-8F00-5D77AFBE261E")]
[TypeLibTypeAttribute(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("Visual Studio 2008 EDMX Tool", "9.0")]
public interface IWriteSpeedDescriptor
{

	[DispIdAttribute(257)]
	IMAPI_MEDIA_PHYSICAL_TYPE MediaType
	{
		get;
	}

	[DispIdAttribute(258)]
	bool RotationTypeIsPureCAV
	{
		get;
	}

	[DispIdAttribute(259)]
	int WriteSpeed
	{
		get;
	}
}
}
