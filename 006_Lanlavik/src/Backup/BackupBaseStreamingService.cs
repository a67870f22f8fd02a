/*
 * Copies backup files between a client stream and the server work folder resolved for a process
 * id. Upload writes the incoming stream into that folder; download streams back the first package
 * found there. Both methods resolve the folder the same way, from the id and its string form.
 */
using System;
using System.IO;
using System.Linq;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Internal;
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    /// <summary>
    /// Moves backup files as streams between the client and the server's work folder of a process
    /// (<see cref="WorkSpaceManager.GetBackupWorkPath"/> of the process id).
    /// </summary>
    public class BackupBaseStreamingService : ServiceBase, IBackupBaseStreamingService
    {
        public ResponseTransfertFromLocalParameters TransfertBackupFromLocal(RequestTransfertFromLocalParameters requestParameters)
        {
            BackupLocation location = BackupBaseService.GetServerLocation(requestParameters.IdProcess, requestParameters.IdProcess.ToString());
            // GetFileName drops any directory part sent by the client, so "C:\tmp\a.zip" is stored
            // as "a.zip"; the cast throws if the location is not path-based.
            string fileName = Path.Combine(((BackupLocationDescriptionPath)location.LocationDescription).Path, Path.GetFileName(requestParameters.FileName));
            // File.Create overwrites an existing file of the same name.
            using (FileStream file = File.Create(fileName))
            {
                requestParameters.InStream.CopyTo(file);
            }
            return new ResponseTransfertFromLocalParameters { StoredBackupLocation = location, Br = new BusinessResult() };
        }

        /// <summary>
        /// Streams the package found in the work folder of the process.
        /// </summary>
        public ResponseTransfertToLocalParameters TransfertBackupToLocal(RequestTransfertToLocalParameters requestParameters)
        {
            var response = new ResponseTransfertToLocalParameters { Br = new BusinessResult() };
            BackupLocation location = BackupBaseService.GetServerLocation(requestParameters.IdProcess, requestParameters.IdProcess.ToString());
            // Only the first package found is used; any others are ignored.
            PackageFileInfo package = new WorkSpaceManager().ResearchBackupsFrom(location, null).FirstOrDefault();
            if (package == null)
            {
                response.Br.Violations.Add(BusinessErrorKinds.BackupServices.NoBackupFoundError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.ResearchError_Location");
                // An empty non-null stream goes back with the violation, and CompleteLength keeps
                // its default.
                response.Stream = Stream.Null;
                return response;
            }
            // The file is left open here because the response carries it out as its stream.
            response.Stream = File.OpenRead(package.FileName);
            response.CompleteLength = response.Stream.Length;
            return response;
        }
    }
}
