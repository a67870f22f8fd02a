using System.IO;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// This method return the activation key.
    /// </summary>
    /// <param name="installKey">Install key that client has client stored inside his computer.</param>
    public delegate byte[] GetExternalActivationKey(byte[] installKey, out Stream lastLicence, out BusinessResult br);
}
