/*
 * Describes a task that can be scheduled, with its application name, version, task id, type label
 * and culture. Two flags state whether it may run on bases of a lower version or of the same
 * version.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.TaskScheduling
{
    [DataContract]
    public class SchedulableTask
    {
        [DataMember]
        public string ApplicationName { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public string TaskTypeLabel { get; set; }
        [DataMember]
        public string Culture { get; set; }
        [DataMember]
        public bool CanBeUsedOnBasesOfLowerVersion { get; set; }
        [DataMember]
        public bool CanBeUsedOnBasesOfSameVersion { get; set; }
    }
}
