/*
 * Describes a task database: its identity, name, data source, version and the domains it serves.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Task
{
   public class TaskDataBaseInfo
   {
      public Guid Id { get; set; }
      public string Name { get; set; }
      public string DataSource { get; set; }
      public Version Version { get; set; }
      private HashSet<int> _domainIds;
      /// <summary>
      /// Created on first read, so it is never null; with no setter, callers fill it through Add.
      /// </summary>
      public HashSet<int> DomainIds
      {
         get
         {
            if (_domainIds == null) {
               _domainIds = new HashSet<int>();
            }
            return _domainIds;
         }
      }
   }
}
