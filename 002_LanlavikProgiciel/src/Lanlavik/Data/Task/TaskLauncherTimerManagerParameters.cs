/*
 * Holds the settings for a timer that launches tasks, adding to TaskTimerParametersBase a domain,
 * a cache refresh interval, a count, a task kind, task type ids, an owner filter and a nullable
 * exclusivity flag that can also be left unset.
 */
using System;
using System.Collections.Generic;
using Lanlavik.Progiciel.Data.Task;

namespace Lanlavik.Data.Task
{
    public class TaskLauncherTimerManagerParameters : TaskTimerParametersBase
    {
        public int DomainId { get; set; }
        public TimeSpan DomainsCacheRefreshInterval { get; set; }
        public int AuthorizeCount { get; set; }
        public AsynchronousTaskKind AsynchronousTaskKind { get; set; }
        public IEnumerable<Guid> TaskTypeIds { get; set; }
        public string OwnerName { get; set; }
        public IEnumerable<int> OwnerDomainIds { get; set; }
        public bool? IsExclusive { get; set; }
    }
}
