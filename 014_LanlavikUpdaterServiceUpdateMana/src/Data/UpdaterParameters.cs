/*
 * Stores the registered applications, a format version and a last-modified time as one XML file
 * written by DataContractSerializer. Load reads a separate instance from FileName and copies its
 * LastModified and applications into this one, which keeps FileName, a value that is not a data
 * member. A file that cannot be read is deleted. Save stamps the time and rewrites the file,
 * retrying on I/O errors.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Xml;
using Lanlavik.Diagnostics;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    [DataContract]
    public sealed class UpdaterParameters
    {
        public string FileName { get; private set; }

        /// <summary>
        /// Only constructed instances start at 2. Load does not copy the stored FileVersion, so
        /// this instance keeps its own value.
        /// </summary>
        int _fileVersion = 2;
        [DataMember(Order = 0)]
        public int FileVersion { get { return _fileVersion; } set { _fileVersion = value; } }

        Collection<UpdaterParametersItem> _registeredApplications;
        [DataMember(Order = 1)]
        public Collection<UpdaterParametersItem> RegisteredApplications
        {
            // Created on first access, so callers never see null whatever built the instance.
            get
            {
                if (_registeredApplications == null)
                {
                    _registeredApplications = new Collection<UpdaterParametersItem>();
                }
                return _registeredApplications;
            }
        }

        [DataMember(Order = 2)]
        public DateTime LastModified { get; set; }


        public UpdaterParameters(string fileName)
        {
            FileName = fileName;
        }

        public void Load()
        {
            if (File.Exists(FileName))
            {
                bool isFileErroneous = false;
                using (var fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Cleared before reading, so a parse error leaves no applications in memory.
                    RegisteredApplications.Clear();

                    var deserializer = new DataContractSerializer(GetType());
                    UpdaterParameters updateParameterFile = null;
                    try
                    {
                        updateParameterFile = (UpdaterParameters)deserializer.ReadObject(fileStream);
                    }
                    catch (XmlException)
                    {
                        //Gestion de l'erreur
                        isFileErroneous = true;
                    }
                    catch (SerializationException)
                    {
                        isFileErroneous = true;
                    }
                    if (!isFileErroneous)
                    {
                        LastModified = updateParameterFile.LastModified;

                        if (updateParameterFile.RegisteredApplications != null)
                        {
                            foreach (var updaterParametersItem in updateParameterFile.RegisteredApplications)
                            {
                                RegisteredApplications.Add(updaterParametersItem);
                            }
                        }

                    }
                }

                // Deletion happens after the using block has closed the stream.
                if (isFileErroneous)
                {
                    // SMA-367 : si le fichier est repéré comme erroné on le force à la reconstruire.
                    File.Delete(FileName);
                }
            }
            else
            {
                // A missing file also means no applications; LastModified is left unchanged.
                RegisteredApplications.Clear();
            }
        }

        public void Save()
        {
            // Stamped before writing, so the file carries its own save time, in local time.
            LastModified = DateTime.Now;

            Exception exception = null;
            // At most five attempts. Each IOException waits 200 ms, including the last one, so a
            // total failure costs about one second of sleeping. Any other exception leaves at
            // once.
            for (int i = 5; i > 0; i--)
            {
                try
                {
                    SerializeObject();
                }
                catch (IOException ex)
                {
                    exception = ex;
                    Thread.Sleep(200);
                    continue;
                }
                return;
            }
            // Reached only after five IOExceptions; the last one is tracked and then rethrown.
            if (exception != null)
            {
                Trace.TrackException(exception);
                throw exception;
            }
        }
        private void SerializeObject()
        {
            // FileMode.Create truncates the old content, and FileShare.Read lets other readers
            // open the file during the write.
            using (var fileStream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                var serializer = new DataContractSerializer(GetType());
                serializer.WriteObject(fileStream, this);
                fileStream.Flush();
            }
        }

        /// <summary>
        /// Retourne l'élement correspondant à l'application en argument.
        /// </summary>
        /// <param name="applicationName">Le nom de l'application.</param>
        /// <param name="applicationPath">Le chemin de l'application.</param>
        /// <returns>L'élément.</returns>
        public UpdaterParametersItem Find(string applicationName, string applicationPath)
        {
            // Both name and path are compared ignoring case, the first match wins, and the result
            // is null when nothing matches. Example: "App" with "D:\Apps\X" finds an item stored
            // as "app" with "d:\apps\x".
            return RegisteredApplications.FirstOrDefault(
                desc => desc.ApplicationName.Equals(applicationName, StringComparison.OrdinalIgnoreCase) &&
                        desc.ApplicationPath.Equals(applicationPath, StringComparison.OrdinalIgnoreCase));
        }
    }
}
