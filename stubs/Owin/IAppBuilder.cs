// Stand-in for the Owin package (IAppBuilder), which NuGet does not serve here.
// Only the member that IW.Web.Http and the other stubs call.
namespace Owin
{
    /// <summary>Builds an OWIN pipeline. A middleware is a Func&lt;AppFunc, AppFunc&gt; or a type
    /// taking the next AppFunc and the given arguments in its constructor, with an Invoke method.</summary>
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware, params object[] args);
    }
}
