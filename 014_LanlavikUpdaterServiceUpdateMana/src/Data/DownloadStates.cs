/*
 * Keeps the list of update downloads in an XML file written by DataContractSerializer, and answers
 * whether a given update is known, running or finished. Entries match on FileName and Hash with
 * exact, case-sensitive comparison. When the file cannot be parsed, Load renames it to a .old
 * copy, so the next Save starts a new file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Xml;
using System.Collections.ObjectModel;
using System.Linq;
using Lanlavik.Data.Deployment;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    public class DownloadStates
    {
        private readonly Collection<UpdateDescription> _updateDownloads = new Collection<UpdateDescription>();
        public DownloadStates()
        {
        }

        [DataMember(Name = "DownloadUpdates")]
        public Collection<UpdateDescription> UpdateDownloads
        {
            get
            {
                return _updateDownloads;
            }
        }
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Gestion des erreurs de lecture personnalisée.")]
        public void Load(string fileName)
        {
            // When the file is missing, the collection is left as it was rather than cleared.
            if (File.Exists(fileName))
            {
                bool isFileErroneous = false;
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // An empty file counts as no downloads, not as a parse error.
                    if (fileStream.Length == 0)
                    {
                        _updateDownloads.Clear();
                        return;
                    }
                    _updateDownloads.Clear();

                    DataContractSerializer deserializer = new DataContractSerializer(typeof(Collection<UpdateDescription>));
                    Collection<UpdateDescription> update = new Collection<UpdateDescription>();
                    // Only XML and serialization errors are caught; any other exception from
                    // ReadObject propagates with the list already cleared.
                    try
                    {
                        update = (Collection<UpdateDescription>)deserializer.ReadObject(fileStream);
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
                        foreach (UpdateDescription updateFile in update)
                        {
                            _updateDownloads.Add(updateFile);
                        }
                    }
                }

                // The rename runs after the using block, so the read handle is already closed. A
                // failed parse leaves the in-memory list empty.
                if (isFileErroneous)
                {
                    try
                    {
                        File.Move(fileName, fileName + ".old");
                    }
                    catch (IOException)
                    {
                        // File.Move throws IOException when the .old target exists, so that copy
                        // is deleted and the move is retried once after 100 ms; a failing retry
                        // propagates.
                        File.Delete(fileName + ".old");
                        Thread.Sleep(100);
                        File.Move(fileName, fileName + ".old");
                    }
                    catch (Exception)
                    {
                        //Pour les cas d'exception non anticipés.
                        Thread.Sleep(100);
                        // Any other error gets one retry after 100 ms with no cleanup.
                        File.Move(fileName, fileName + ".old");
                    }
                }
            }
        }

        public void Save(string fileName)
        {
            // FileMode.Create overwrites the old file, so a completed save holds exactly the
            // current list.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(Collection<UpdateDescription>));
                serializer.WriteObject(fileStream, _updateDownloads);
                fileStream.Flush();
            }
        }
    

        /// <summary>
        /// Example: for a single entry with FileName "a.zip", Hash "H1", AlreadyDownloaded false
        /// and DownloadRunning true, asking about a.zip with H1 gives false here, true from
        /// IsDownloading and true from AlreadyExist. "a.ZIP" matches none of them.
        /// </summary>
        public bool IsAlreadyDownloaded(UpdateDescription updateToCheck)
        {
            return UpdateDownloads.Cast<UpdateDescription>().Where(update => string.Equals(update.FileName, updateToCheck.FileName, StringComparison.Ordinal)
                                                                          && string.Equals(update.Hash, updateToCheck.Hash, StringComparison.Ordinal) && update.AlreadyDownloaded).Any();
        }
    
        public bool IsDownloading(UpdateDescription updateToCheck)
        {
            return UpdateDownloads.Cast<UpdateDescription>().Where(update => string.Equals(update.FileName, updateToCheck.FileName, StringComparison.Ordinal)
                                                                          && string.Equals(update.Hash, updateToCheck.Hash, StringComparison.Ordinal) && update.DownloadRunning).Any();
        }
        /// <summary>
        /// Ignores both progress flags, so it is true for any entry with the same name and hash.
        /// </summary>
        public bool AlreadyExist(UpdateDescription updateToCheck)
        {
            return UpdateDownloads.Cast<UpdateDescription>().Where(update => string.Equals(update.FileName, updateToCheck.FileName, StringComparison.Ordinal)
                                                                          && string.Equals(update.Hash, updateToCheck.Hash, StringComparison.Ordinal)).Any();
        }
        /// <summary>
        /// Filtered again on each enumeration, so it shows the list at that moment. Changing
        /// UpdateDownloads during the enumeration throws InvalidOperationException.
        /// </summary>
        public System.Collections.Generic.IEnumerable<UpdateDescription> AllRunningDownloads
        {
            get
            {
                return UpdateDownloads.Where(update => update.DownloadRunning);
            }
        }
    }
}
