/*
 * Data contracts used to fetch queued asynchronous tasks: the request parameters, a queued task, a
 * task description, and a Token rebuilt from an encrypted string. QueueTaskToExecute pairs a
 * queued task with its database information; its members carry DataMember, but the class has no
 * DataContract attribute. The Token constructor removes single quotes, decrypts what remains, then
 * reads semicolon-separated key=value pairs.
 */
#pragma warning disable 1591

namespace Lanlavik.Data.Task
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Runtime.Serialization;

    using Lanlavik;
    using Lanlavik.Data.SqlClient;
    using Lanlavik.Security.Cryptography;


	
	[DataContract]
	public class GetQueueTasksToExecuteParameters
	{
		[DataMember]
		public AsynchronousTaskKind AsynchronousTaskKind
		{
			get;
			set;
		}
		
		[DataMember]
		public System.Guid OwnerId
		{
			get;
			set;
		}
		
		[DataMember]
		public string OwnerInfos
		{
			get;
			set;
		}
		
		[DataMember]
		public int AuthorizeCount
		{
			get;
			set;
		}
		
		[DataMember]
		public TimeSpan DomainsCacheRefreshInterval
		{
			get;
			set;
		}
		
		[DataMember]
		public IEnumerable<Guid> TaskTypeIds
		{
			get;
			set;
		}
		
		[DataMember]
		public IEnumerable<int> OwnerDomainIds
		{
			get;
			set;
		}
		
		[DataMember]
		public string OwnerName
		{
			get;
			set;
		}
		
		[DataMember]
		public bool IsExclusive
		{
			get;
			set;
		}
	}

	[DataContract]
	public class QueueTask
	{
		
		[DataMember]
		public System.Guid Id
		{
			get;
			set;
		}
		
		[DataMember]
		public string LaunchingCommand
		{
			get;
			set;
		}
		
		[DataMember]
		public string LaunchingParameters
		{
			get;
			set;
		}
		
		[DataMember]
		public string Token
		{
			get;
			set;
		}
		
		[DataMember]
		public int Priority
		{
			get;
			set;
		}
		
		[DataMember]
		public DateTime QueueingTime
		{
			get;
			set;
		}
	}
	
	public class QueueTaskToExecute
	{
		/// <summary>
		/// Stores both references as given, without null checks.
		/// </summary>
		public QueueTaskToExecute(QueueTask queueTask, TaskDataBaseInfo taskBaseInfo)
		{
			QueueTask = queueTask;
			TaskDataBaseInfo = taskBaseInfo;
		}

		[DataMember]
		public QueueTask QueueTask
		{
			get;
			set;
		}
		
		[DataMember]
		public TaskDataBaseInfo TaskDataBaseInfo
		{
			get;
			set;
		}
	}

	[DataContract]
	public class TaskDescription
	{
		[DataMember]
		public Guid Id
		{
			get;
			set;
		}
		
		[DataMember]
		public Guid TaskGroupId
		{
			get;
			set;
		}
		
		[DataMember]
		public int DomainId
		{
			get;
			set;
		}
		
		[DataMember]
		public Guid TaskTypeId
		{
			get;
			set;
		}
	}
	
	[DataContract]
	public class Token
	{
		[DataMember]
		public Guid QueueId
		{
			get;
			set;
		}
		
		[DataMember]
		public Guid UserId
		{
			get;
			set;
		}
		
		[DataMember]
		public string ClientId
		{
			get;
			set;
		}
		
		/// <summary>
		/// Only this member sets Order, so DataContractSerializer writes it after the members that
		/// have none.
		/// </summary>
		[DataMember(Order=4)]
		public int ExecutionTimeout
		{
			get;
			set;
		}
		
		public Token(string token)
		{
			// Quotes are stripped before decryption; a null token throws here.
			token = token.Replace("'", "");
			token = SymetricCryptography.DecryptString(token);
			// Keys match case-insensitively, a key repeated later overwrites the earlier value,
			// and unrecognised pairs are ignored.
			foreach (string s in token.Split(new char[] {';'})) {
				
				if (s.StartsWith("UserId=", System.StringComparison.OrdinalIgnoreCase)) {
					// The prefix is removed by its length, so a key in any casing leaves only the
					// value for the Guid constructor.
					UserId = new Guid(s.Substring("UserId=".Length));
				}
				if (s.StartsWith("ClientId=", System.StringComparison.OrdinalIgnoreCase)) {
					ClientId = s.Substring("ClientId=".Length);
				}
				if (s.StartsWith("QueueId=", System.StringComparison.OrdinalIgnoreCase)) {
					// A value that is not a valid Guid makes the Guid constructor throw, which
					// ends the whole parse; the same holds for UserId.
					QueueId = new Guid(s.Substring("QueueId=".Length));
				}
				if (s.StartsWith("ExecutionTimeout=", System.StringComparison.OrdinalIgnoreCase)) {
					// Index 1 is the text between the first and second '=', so
					// "ExecutionTimeout=30" gives 30 and "ExecutionTimeout=abc" gives 0.
					var timeoutArray = s.Split('=');
					if (timeoutArray != null && timeoutArray.Length >= 2) {
						var executionTimeout = 0;
						if(int.TryParse(timeoutArray[1], out executionTimeout)) {
							ExecutionTimeout = executionTimeout;
							// Skips the reset to 0 below once a number has been parsed.
							continue;
						}	
					}
					ExecutionTimeout = 0;
				}	
			}
		}
	}
}
#pragma warning restore 1591
