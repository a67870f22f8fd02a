using System.Collections.ObjectModel;
using System.IO;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// This method return the new licences stream witch is an serialize instance of the class Reciepts.
    /// </summary>
    /// <returns>Licences stream.</returns>
    public delegate Stream GetExternalLicences(Collection<int>licenceIds, out BusinessResult br);
}
