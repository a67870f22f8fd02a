/*
 * Callback signature taking messageOrResourceId plus a params array of arguments.
 */
namespace Lanlavik.UpdaterService.UpdateManager
{
    internal delegate void LogDelegate(string messageOrResourceId, params object[] arg);
}
