/*
 * Describes one scheduled run of a task in a domain: its own Id, the TaskId of the task it runs, a
 * start date, the mail recipients for normal and failed outcomes, and a status.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.TaskScheduling
{
    [DataContract]
    public class ScheduledTask
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public int DomainId { get; set; }
        [DataMember]
        public DateTime BeginDate { get; set; }
        [DataMember]
        public string EMailTo { get; set; }
        [DataMember]
        public string EMailToWhenFailed { get; set; }
        [DataMember]
        public ScheduledTaskStatus ScheduledTaskStatus { get; set; }
    }
}
