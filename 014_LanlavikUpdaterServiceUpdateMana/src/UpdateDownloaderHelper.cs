/*
 * Extension that returns the higher of a PatchErrorItem's client and service revisions, so 12 and
 * 15 give 15.
 */
using System;
using System.Linq;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.UpdateManager
{
    internal static class UpdateDownloaderHelper
    {
        internal static Int32 MaxRevision(this PatchErrorItem log)
        {
            return Math.Max(log.ClientRevision, log.ServiceRevision);
        }
    }
}
