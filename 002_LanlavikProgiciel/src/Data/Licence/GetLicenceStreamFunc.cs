using System;
using System.IO;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Method signature for getting licence stream
    /// </summary>
    /// <param name="clientId">Id of client</param>
    /// <param name="domainId">Id of domain</param>
    /// <param name="applicationName">Name of application</param>
    /// <param name="dateOfLastUse">Output of date of last use</param>
    /// <param name="systemDate">Output of date of system</param>
    /// <param name="updated">Output, licence is updated</param>
    /// <param name="usedVolumes">Output, volumes used</param>
    /// <param name="br">BusinessResult</param>
    /// <returns>Stream</returns>
    public delegate Stream GetLicenceStreamFunc(
        string clientId,
        int domainId,
        string applicationName,
        out string dateOfLastUse,
        out DateTime systemDate,
        out bool updated,
        out byte[] usedVolumes,
        out BusinessResult br
    );
}
