namespace Lanlavik.IO.Imapi
{
using System.Runtime.InteropServices;

[GuidAttribute("2C941FD7-975B-59BE-A960-9A2A262853A5")]
[TypeLibTypeAttribute(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
[System.CodeDom.Compiler.GeneratedCodeAttribute("Visual Studio 2008 EDMX Tool", "9.0")]
public interface IProgressItems
{

	[DispIdAttribute(-4)]
	[TypeLibFuncAttribute(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
	System.Collections.IEnumerator GetEnumerator();

	[DispIdAttribute(0)]
	IProgressItem this[int Index]
	{
		get;
	}

	[DispIdAttribute(1)]
	int Count
	{
		get;
	}

	[DispIdAttribute(2)]
	IProgressItem ProgressItemFromBlock(uint block);

	[DispIdAttribute(3)]
	IProgressItem ProgressItemFromDescription(string Description);

	[DispIdAttribute(4)]
	IEnumProgressItems EnumProgressItems
	{
		get;
	}
}
}
