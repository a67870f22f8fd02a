using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.TaskScheduling
{
    /// <summary>
    /// Description of a scheduled task
    /// </summary>
    [DataContract(Name = "ScheduledTaskStatus")]
    public enum ScheduledTaskStatus
    {
        /// <summary>
        /// Scheduled for automatic execution
        /// </summary>
        [EnumMember(Value = "Scheduled")]
        Scheduled,

        /// <summary>
        /// Execution in progress
        /// </summary>
        [EnumMember(Value = "Running")]
        Running,

        /// <summary>
        /// Last execution was successful
        /// </summary>
        [EnumMember(Value = "Succeeded")]
        Succeeded,

        /// <summary>
        /// Last execution was a failure
        /// </summary>
        [EnumMember(Value = "Failed")]
        Failed
    }
}
