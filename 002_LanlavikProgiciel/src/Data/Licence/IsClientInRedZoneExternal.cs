using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// This method chech if a client is in a red zone.
    /// </summary>
    /// <returns>true if a client is in a red zone otherwise false.</returns>
    public delegate bool IsClientInRedZoneExternal(string clientId, out BusinessResult br);
}
