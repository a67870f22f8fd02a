/*
 * Keeps the full list of update descriptions, with their download and installation states, in one
 * JSON file handled by Json.NET. Load fills UpdateStates from the file, or starts an empty list
 * when the file is missing; Save writes the whole list back over the file. A private lock keeps
 * the two from interleaving within one instance.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Lanlavik.Data.Deployment;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    public sealed class CompleteUpdateStatesDescriptor
    {
        public string FileName { get; private set; }

        /// <summary>
        /// Null until Load runs, because the constructor only stores the file name.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<ControllableUpdateDescription> UpdateStates { get; private set; }

        /// <summary>
        /// Guards only this instance's Load and Save; other instances or processes writing the same
        /// file are not held back by it.
        /// </summary>
        private readonly object _cUSDLocker = new object();
        internal object FileIsInUpdateStateLock = new object();

        public CompleteUpdateStatesDescriptor(string fileName)
        {
            FileName = fileName;
        }

        public void Load()
        {
            lock (_cUSDLocker)
            {
                if (File.Exists(FileName))
                {
                    UpdateStates = JsonConvert.DeserializeObject<List<ControllableUpdateDescription>>(File.ReadAllText(FileName), new JsonSerializerSettings()
                    {
                        Formatting = Formatting.Indented,
                        Culture = CultureInfo.InvariantCulture
                    });
                }
                else
                {
                    UpdateStates = new List<ControllableUpdateDescription>();
                }
            }
        }

        public void Save()
        {
            lock (_cUSDLocker)
            {
                var serializedFile = JsonConvert.SerializeObject(UpdateStates, typeof(List<ControllableUpdateDescription>), new JsonSerializerSettings()
                {
                    Formatting = Formatting.Indented,
                    Culture = CultureInfo.InvariantCulture
                });
                File.WriteAllText(FileName, serializedFile);
            }
        }
    }
}
