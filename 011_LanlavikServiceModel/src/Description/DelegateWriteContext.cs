/*
 * Callback taking one ContextBase-derived context and returning nothing.
 */
namespace Lanlavik.ServiceModel.Description
{
    public delegate void DelegateWriteContext<TClientContext>(TClientContext clientContext) where TClientContext : ContextBase;
}
