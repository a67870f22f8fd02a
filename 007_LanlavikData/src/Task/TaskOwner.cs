/*
 * Serializable link between an owner and the task types it may run, with the owner's optional
 * domain and an exclusivity flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Task
{
   [DataContract]
   public class TaskOwner
   {
      private IList<Guid> _taskTypeIds;
      [DataMember]
      public Guid Id { get; set; }
      [DataMember]
      public Guid OwnerId { get; set; }
      [DataMember]
      public string OwnerName { get; set; }
      [DataMember]
      public int? OwnerDomainId { get; set; }
      /// <summary>
      /// Built on first read, so never null; callers add ids to the returned list.
      /// </summary>
      [DataMember]
      public IList<Guid> TaskTypeIds
      {
         get
         {
            if (_taskTypeIds == null) {
               _taskTypeIds = new List<Guid>();
            }
            return _taskTypeIds;
         }
      }
      [DataMember]
      public bool IsExclusive { get; set; }
   }
}
