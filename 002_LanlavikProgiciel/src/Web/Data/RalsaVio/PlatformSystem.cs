/*
 * Names Windows platform versions with implicit values, so Unknown is zero and Win8 is ten.
 */
namespace Lanlavik.Progiciel.Web.Data.RalsaVio
{
    /// <summary>
    /// Platform systems list.
    /// </summary>
    public enum PlatformSystem
    {
        Unknown,
        Win95,
        Win98,
        WinMe,
        WinNT,
        Win2000,
        WinXP,
        Win2003,
        WinVista,
        WinSeven,
        Win8
    }
}
