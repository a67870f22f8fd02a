/*
 * Internal context type adding no members to what ContextBase provides.
 */
namespace Lanlavik.ServiceModel.Description
{
    internal class CallBackContext : ContextBase
    {
    }

}
