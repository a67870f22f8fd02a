// The mod's sound namespace, named by the usings in Plugin.cs and IWModule.cs; it holds no sounds yet.
namespace IW.Sounds
{
}
