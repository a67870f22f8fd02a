/*
 * Carries, through data-contract serialization, everything needed to put one task in a queue:
 * which task, for which owner and domain, how to launch it, with what priority, and the report
 * user code and comment.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Task
{
   [DataContract]
   public class AddTaskInQueueParameters
   {
      [DataMember]
      public Guid TaskId { get; set; }
      [DataMember]
      public Guid OwnerId { get; set; }
      [DataMember]
      public string OwnerInfos { get; set; }
      [DataMember]
      public string LaunchingParameters { get; set; }
      [DataMember]
      public string LaunchingCommand { get; set; }
      [DataMember]
      public string Token { get; set; }
      [DataMember]
      public int DomainId { get; set; }
      [DataMember]
      public TaskPriority Priority { get; set; }
      [DataMember]
      public string TreatmentReportUserCode { get; set; }
      [DataMember]
      public string TreatmentReportComment { get; set; }
      /// <summary>
      /// Not a data member, so it is left out of the serialized contract, and only code in this
      /// assembly can set it.
      /// </summary>
      public Guid ScheduledTaskSettingId { get; internal set; }
   }
}
