/*
 * Serializable description of a recurring task schedule, from BeginDate on. It gives the task and
 * owner, the launch command and parameters, and the domain and priority. It also holds the
 * optional month and weekday frequencies, the date bounds, the next run date, whether the schedule
 * is disabled, and where to send mail on completion or failure.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Task
{
   [DataContract]
   public class ScheduledTaskSetting
   {
      [DataMember]
      public Guid Id { get; set; }
      [DataMember]
      public int DomainId { get; set; }
      [DataMember]
      public Guid TaskId { get; set; }
      /// <summary>
      /// Nullable here, unlike the owner id required when a task is queued directly.
      /// </summary>
      [DataMember]
      public Guid? OwnerId { get; set; }
      [DataMember]
      public string OwnerInfos { get; set; }
      [DataMember]
      public string LaunchingParameters { get; set; }
      [DataMember]
      public string LaunchingCommand { get; set; }
      [DataMember]
      public string Token { get; set; }
      [DataMember]
      public DateTime BeginDate { get; set; }
      /// <summary>
      /// Null when no next run has been computed.
      /// </summary>
      [DataMember]
      public DateTime? NextExecutionDate { get; set; }
      [DataMember]
      public bool IsDisabled { get; set; }
      [DataMember]
      public short? MonthsFrequency { get; set; }
      [DataMember]
      public DaysOfWeek? DaysOfWeek { get; set; }
      [DataMember]
      public TaskPriority Priority { get; set; }
      [DataMember]
      public DateTime MinDate { get; set; }
      [DataMember]
      public DateTime MaxDate { get; set; }
      [DataMember]
      public string EMailTo { get; set; }
      [DataMember]
      public string EMailToWhenFailed { get; set; }
   }
}
