/*
 * Carries a request to schedule a task in a domain, with the credentials to run it under, a start
 * date and the mail recipients for the normal and the failed outcome.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.TaskScheduling
{
    [DataContract]
    public class Scheduling
    {
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public int DomainId { get; set; }
        [DataMember]
        public string UserLogin { get; set; }
        [DataMember]
        public string UserPassword { get; set; }
        [DataMember]
        public DateTime BeginDate { get; set; }
        [DataMember]
        public string EMailTo { get; set; }
        [DataMember]
        public string EMailToWhenFailed { get; set; }
    }
}
