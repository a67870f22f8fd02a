/*
 * Carries a report's text content, tied to a scheduled task id and a domain id.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.TaskScheduling
{
    [DataContract]
    public class TaskReport
    {
        [DataMember]
        public int DomainId { get; set; }
        [DataMember]
        public Guid ScheduledTaskId { get; set; }
        [DataMember]
        public string Content { get; set; }
    }
}
