/*
 * Callback taking one ContextBase-derived context and returning nothing.
 */
namespace Lanlavik.ServiceModel.Description
{
    public delegate void DelegateReadContext<TClientContext>(TClientContext clientContext) where TClientContext : ContextBase;
}
