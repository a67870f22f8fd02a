/*
 * Persists one flag, whether the task launcher may process tasks, to a file with
 * DataContractSerializer, and declares a base class of timer settings. Load reads the file when it
 * exists and copies the flag into the current instance. If the file fails to deserialize, it is
 * deleted and the flag keeps its current value, which is true unless changed. Save rewrites the
 * file and retries on IO errors. FileName is set once by the constructor and, lacking DataMember,
 * is never written to the file.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Lanlavik;
using Lanlavik.Progiciel;
using Lanlavik.Security;
using System.Threading;

namespace Lanlavik.Progiciel.Data.Task
{
    /// <summary>
    /// Paramètres dynamiques du lanceur de tâches.
    /// </summary>
    [DataContract]
    internal sealed class TaskLauncherDynamicParameters
    {
        /// <summary>
        /// Save makes at most five attempts with a 200 ms sleep after each failure, so five IO
        /// failures cost about one second before the last IOException is thrown.
        /// </summary>
        private const int MaximumExceptionRetryCount = 5;
        private const int RetryTimeout = 200;

        private bool _canProcessTasks = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskLauncherDynamicParameters(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Is task launcher able to process tasks
        /// </summary>
        [DataMember(Order=0)]
        public bool CanProcessTasks
        {
            get { return _canProcessTasks; }
            set { _canProcessTasks = value; }
        }

        private string FileName { get; set; }

        internal void Load()
        {
            if (File.Exists(FileName))
            {
                bool corruptedFile = false;

                // FileShare.ReadWrite lets this read open the file while another stream holds it
                // open for writing, as SerializeObject does.
                using (var file = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    TaskLauncherDynamicParameters legacy = null;

                    legacy = TryToRead(ref corruptedFile, file);

                    if (!corruptedFile)
                    {
                        this.CanProcessTasks = legacy.CanProcessTasks;
                    }
                }

                // The delete runs outside the using block, once the read handle is closed.
                if (corruptedFile)
                {
                    File.Delete(FileName);
                }
            }
        }

        private TaskLauncherDynamicParameters TryToRead(ref bool corruptedFile, FileStream reader)
        {
            var result = default(TaskLauncherDynamicParameters);
            var serializer = new DataContractSerializer(this.GetType());
            try
            {
                // Only SerializationException marks the file as corrupted; any other exception
                // propagates out of Load.
                result = (TaskLauncherDynamicParameters)serializer.ReadObject(reader);
            }
            catch (SerializationException)
            {
                corruptedFile = true;
            }
            return result;
        }

        internal void Save()
        {
            Exception exception = null;
            var ExceptionRetryCount = MaximumExceptionRetryCount;

            while (ExceptionRetryCount > 0)
            {
                try
                {
                    SerializeObject();
                    return;
                }

                catch (IOException ex)
                {
                    exception = ex;
                    Thread.Sleep(RetryTimeout);
                }
                ExceptionRetryCount--;
            }
            if (exception != null)
            {
                throw exception;
            }
        }

        private void SerializeObject()
        {
            // FileMode.Create truncates any existing file, so each save replaces the whole
            // content.
            using (var file = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                var serializer = new DataContractSerializer(this.GetType());
                serializer.WriteObject(file, this);
                file.Flush();
            }
        }
    }

    /// <summary>
    /// Paramètres de timer des task centums
    /// </summary>
    public class TaskTimerParametersBase
    {
        /// <summary>
        /// Intervalle de déclenchement du timer en millisecondes
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// Identifiant du domaine
        /// </summary>
        public Guid OwnerId { get; set; }
    }
}
