using System.IO;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// This method return the purchased new licence.
    /// </summary>
    /// <param name="licenceId">Id of licence, from which the conversion into locked licence.</param>
    public delegate Stream GetExternalPurchasedLicence(string licenceId, out BusinessResult br);
}
