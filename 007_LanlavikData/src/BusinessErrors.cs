/*
 * Keeps a process-wide static registry of numeric error-kind ids and gives them readable names.
 * Bases reserve an interval through GetNewBaseId, and each kind is a base plus an increment
 * through GetNewId. Both are called from the static field initializers of the nested classes, so
 * an id exists once its class's statics have run. Names come later: types queued with the public
 * EnsureTypeIsLoaded are walked by reflection the next time a lookup runs. Each public static int
 * field whose value is a registered id is then labelled "TypeName.FieldName". GetNameOfId,
 * GetIdOfName, GetIds and GetIdsToString run that naming pass first; ErrorKindsLabels does not.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;


namespace Lanlavik.Data
{
	/// <summary>
	/// Designed to contain ressources of all application errors kinds 
	/// identifiers.
	/// </summary>
	public class BusinessErrorKinds
	{
		/// <summary>
		/// Types whose fields have already been scanned for names; a type listed here is never
		/// scanned again, even if it is queued again.
		/// </summary>
		private static List<Type> _isAlreadyLoaded = new List<Type>();
		/// <summary>
		/// Types queued by the public EnsureTypeIsLoaded and waiting for the private overload to
		/// scan them; the scan empties it when it finishes.
		/// </summary>
		private static List<Type> _isNeedLoaded = new List<Type>();
		/// <summary>
		/// The registry, keyed by numeric id. Base ids carry a real interval and the parent they
		/// were created under, while kinds from GetNewId carry -1 for both bounds. It is declared
		/// before FrameworkBase further down because static initializers run in textual order and
		/// GetNewBaseId needs it.
		/// </summary>
		private static Dictionary<int, BusinessErrorKindsDetail> _ids = new Dictionary<int, BusinessErrorKindsDetail>();

        /// <summary>
        /// Builds a fresh id-to-label map on every call, so for example id 2 comes out as "2" until
        /// its name is applied. It skips the pending naming pass, so types that are queued but not
        /// yet scanned still show as numbers.
        /// </summary>
        public static Dictionary<int, string> ErrorKindsLabels
        {
            get
            {
                Dictionary<int, string> errorKinds = new Dictionary<int, string>();
                foreach (KeyValuePair<int, BusinessErrorKindsDetail> pair in _ids)
                {
                    string label;
                    // Both "" (set by the interval constructor) and null (set by the empty
                    // constructor) count as no name.
                    if (String.IsNullOrEmpty(pair.Value.IdName))
                    {
                        label = pair.Key.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        label = pair.Value.IdName;
                    }
                    errorKinds.Add(pair.Key, label);
                }
                
                return errorKinds;
            }
        }

        /// <summary>
        /// Renders the registry as a tab-separated table, with a header row and one line per id in
        /// the dictionary's enumeration order. A bound or parent of -1 prints as "-". For example,
        /// FrameworkBase prints as 0, its name if any, 0, 0, 999999. A kind such as
        /// FieldRef.DateToDate prints as 2, its name, 0, -, -, because the empty constructor leaves
        /// its parent at 0.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
		public static string GetIdsToString()
		{
			// Applies pending names first; GetIds below runs the same pass again and then finds an
			// empty queue.
			BusinessErrorKinds.EnsureTypeIsLoaded();
			StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Key\tIDName\tParentId\tBeginInterval\tEndInterval");
			foreach(KeyValuePair<int, BusinessErrorKindsDetail> pair in BusinessErrorKinds.GetIds())
			{
                                string toWrite = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", 
                                    pair.Key, 
                                    pair.Value.IdName,
                                    pair.Value.ParentId == -1? "-" :pair.Value.ParentId.ToString(System.Globalization.CultureInfo.InvariantCulture), 
                                    pair.Value.BeginInterval == -1 ? "-": pair.Value.BeginInterval.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                    pair.Value.EndInterval == -1? "-": pair.Value.EndInterval.ToString(System.Globalization.CultureInfo.InvariantCulture));
				sb.AppendLine(toWrite);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Applies pending names and returns the shared registry itself rather than a copy, so any
		/// change a caller makes through it is seen by every other method here.
		/// </summary>
		public static Dictionary<int, BusinessErrorKindsDetail> GetIds()
		{
			BusinessErrorKinds.EnsureTypeIsLoaded();
			return BusinessErrorKinds._ids;
		}

		/// <summary>
		/// Looks up the id after the naming pass. An id that is not registered, or is registered
		/// without a name, comes back as its invariant digits; for example, 999 gives "999".
		/// </summary>
		public static string GetNameOfId(int id)
		{
			BusinessErrorKinds.EnsureTypeIsLoaded();
			BusinessErrorKindsDetail entry;
			BusinessErrorKinds._ids.TryGetValue(id, out entry);

			return ((entry == null) || ((entry != null) && string.IsNullOrEmpty(entry.IdName))) ? id.ToString(System.Globalization.CultureInfo.InvariantCulture) : entry.IdName;
		}

		/// <summary>
		/// Reserves the interval [baseId + beginId, baseId + beginId + maximumQuantityofIds - 1]
		/// under baseId and returns its first id, which is also the key of the new entry. For
		/// FieldRefBase, baseId 0, beginId 1 and size 1000 give id 1 with interval 1..1000 and
		/// parent 0. A non-zero baseId must already be registered, or ArgumentException is thrown.
		/// A baseId of 0 skips that check, which is what lets FrameworkBase, itself 0, act as a
		/// parent.
		/// </summary>
		public static int GetNewBaseId(int baseId, int beginId, int maximumQuantityofIds)
		{
			BusinessErrorKindsDetail entry;
			int result = baseId + beginId;
			int beginInterval = result;
			int endInterval = beginInterval + maximumQuantityofIds - 1;

			if (baseId != 0)
			{
				if (!BusinessErrorKinds._ids.TryGetValue(baseId, out entry))
				{
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "BusinessErrorKinds.GetNewBaseId Error : base {0} does not exists !", baseId));
				}

				if (!BusinessErrorKinds._ids.TryGetValue(baseId, out entry))
				{
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "BusinessErrorKinds.GetNewBaseId Error : base {0} does not exists !", baseId));
				}
			}

			// special case : the interval had already been set
			if (BusinessErrorKinds._ids.ContainsKey(result))
			{
				// A repeated call with the same sum returns the existing id at once, without
				// comparing the requested size or parent to the stored ones.
				BusinessErrorKinds._ids.TryGetValue(result, out entry);
				return result;
			}

			string baseName;
			// Rejects a range that overlaps a base registered under an unrelated parent. The
			// message carries that base's name, which is still "" if its type has not been named
			// yet.
			if (BusinessErrorKinds.IsIntervalAlreadyUsed(beginInterval, endInterval, out baseName, baseId))
			{
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "BusinessErrorKinds.GetNewBaseId Error : {0} is in an over BaseId: {1} !", beginId, baseName));
			}

			// New bases start with the name "" from the constructor; the naming pass fills in the
			// field name later.
			BusinessErrorKinds._ids[result] = new BusinessErrorKindsDetail(beginInterval, endInterval, baseId);
			return result;
		}

		/// <summary>
		/// First walks up from parentId, collecting each entry's ParentId. The walk stops at a
		/// missing id or at a ParentId already collected, which ends it at the root, whose parent
		/// is itself (0 -&gt; 0). It then scans every entry that has real bounds and reports the
		/// first one that holds beginInterval or endInterval, unless that entry's ParentId is in
		/// the collected list. For parentId 0 the list is [0], so overlaps with other bases created
		/// under FrameworkBase are accepted.
		/// </summary>
		private static bool IsIntervalAlreadyUsed(int beginInterval, int endInterval, out string baseName, int parentId)
		{
			// Stays empty when no conflict is found.
			baseName = "";
            List<int> parentIdList = new List<int>();
            // Example: starting from ApplicationBase (1000000), its ParentId 0 is added. Id 0 then
            // yields ParentId 0, which is already listed, so the loop stops with [0].
            for (int id = parentId; _ids.TryGetValue(id, out BusinessErrorKinds.BusinessErrorKindsDetail entryBase) && !parentIdList.Contains(entryBase.ParentId); id = entryBase.ParentId)
            {
                    parentIdList.Add(entryBase.ParentId);
            }
        

            foreach (KeyValuePair<int, BusinessErrorKindsDetail> pair in BusinessErrorKinds._ids)
			{
				BusinessErrorKindsDetail entry = pair.Value;
				// Kinds from GetNewId have -1 bounds and are skipped, so only bases take part in
				// the overlap test.
				if ((entry.BeginInterval != BusinessErrorKinds.Empty) && (entry.EndInterval != BusinessErrorKinds.Empty))
				{
					// Each end is tested as BeginInterval <= x < EndInterval. Example: a base
					// under ApplicationBase starting at 1000005 falls inside 1000000..10999999, so
					// ApplicationBase matches. Its ParentId 0 is on the chain, however, so the
					// scan goes on.
					if (((beginInterval >= entry.BeginInterval) && (beginInterval < entry.EndInterval)) || 
                                            ((endInterval >= entry.BeginInterval) && (endInterval < entry.EndInterval)))
					{
						if (!parentIdList.Contains(entry.ParentId))
						{
							baseName = entry.IdName;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns baseId + incrementId and registers the sum as a kind with no interval. The base
		/// must be registered and the sum must not pass the base's EndInterval, else
		/// ArgumentException is thrown. Example: DatabaseRef.Timeout is 3000 + 1 = 3001, checked
		/// against 3999. IORef.ThrownError is 10000 + 199 = 10199, exactly the last id of its
		/// 200-id range, and is still accepted.
		/// </summary>
		public static int GetNewId(int baseId, int incrementId)
		{
			int result = baseId + incrementId;
			// Starts from the shared Empty instance, whose EndInterval is -1. When baseId is 0 it
			// stays that way, so any sum of 0 or more fails the range test below.
			BusinessErrorKindsDetail entry = BusinessErrorKindsDetail.Empty;

			if (baseId != 0)
			{
				if (!BusinessErrorKinds._ids.TryGetValue(baseId, out entry))
				{
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "BusinessErrorKinds.GetNewId Error : base {0} does not exists !", baseId));
				}
			}

			// Only the upper end of the base's range is compared here.
			if (entry.EndInterval < result)
			{
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "BusinessErrorKinds.GetNewId Error : out of interval ({0}) !", incrementId));
			}

			// special case : the id had already been set
			if (BusinessErrorKinds._ids.ContainsKey(result))
			{
				// A repeated sum returns the existing id. Two fields given the same base and
				// increment therefore share one id and one entry, and the naming pass keeps
				// whichever field it visits last.
				return result;
			}

			// Kinds get the empty constructor: a null name, both bounds -1 and parent 0.
			BusinessErrorKinds._ids[result] = new BusinessErrorKindsDetail();
			return result;
		}

		/// <summary>
		/// Drains the queue. Each type not yet scanned has its nested types and base type queued,
		/// is instantiated through its public parameterless constructor if it has one, and then has
		/// every public static field read. Int values that are registered ids get the name
		/// "TypeName.FieldName", for example "FieldRef.Required" for id 4. The loop rereads Count
		/// on each pass, so types appended during the call are processed in the same call.
		/// </summary>
		private static void EnsureTypeIsLoaded()
		{
			for (int i = 0; i < BusinessErrorKinds._isNeedLoaded.Count; i++)
			{
				Type type = BusinessErrorKinds._isNeedLoaded[i];
				if (!BusinessErrorKinds._isAlreadyLoaded.Contains(type))
				{
					// System.Object has a null BaseType, so stopping the walk here keeps null from
					// being queued and then dereferenced on a later pass.
					if (type != typeof(System.Object)) // Important
					{
						// Nested
						BusinessErrorKinds.EnsureTypeIsLoaded(type.GetNestedTypes());

						// Base class is not initialized
						BusinessErrorKinds.EnsureTypeIsLoaded(new Type[] { type.BaseType });
					}

					// The type
					Type[] parameterTypes = new Type[0];
					// Creating an instance makes the runtime run the type's static initializers
					// first, so its ids are registered before the fields below are read.
					ConstructorInfo ctorInfo = type.GetConstructor(parameterTypes);
					if (ctorInfo != null)
					{
						object[] parameters = parameterTypes;
						ctorInfo.Invoke(parameters);
					}

					// The binding flags include non-readonly statics, such as the BackupServices
					// bases, so those get names too. Bases are named the same way as kinds, for
					// example "FieldRef.FieldRefBase" for id 1.
					FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
					foreach (FieldInfo field in fields)
					{
						object val = field.GetValue(null);
						if (val is int)
						{
							// UpdateName ignores values that were never registered, such as Empty
							// (-1).
							UpdateName((int)val, type.Name + "." + field.Name);
						}
					}

					// Marking the type keeps a later queue entry for it from being scanned again.
					// Dropping _reverseIds makes GetIdOfName rebuild its cache with the new names.
					BusinessErrorKinds._isAlreadyLoaded.Add(type);
					BusinessErrorKinds._reverseIds = null;
				}
			}
			// Every queued type, including those appended during this call, has been handled by
			// now.
			BusinessErrorKinds._isNeedLoaded.Clear();
		}

		/// <summary>
		/// Only queues the given types. Names are applied on the next call to GetIds,
		/// GetIdsToString, GetNameOfId or GetIdOfName. A type queued twice before a scan is scanned
		/// once, because the scan rechecks _isAlreadyLoaded.
		/// </summary>
		public static void EnsureTypeIsLoaded(params Type[] types)
		{
			foreach (Type type in types)
			{
				if (!BusinessErrorKinds._isAlreadyLoaded.Contains(type))
				{
					BusinessErrorKinds._isNeedLoaded.Add(type);
				}
			}
		}

		/// <summary>
		/// Only renames an existing entry; an int that never went through GetNewBaseId or GetNewId
		/// gets no entry here.
		/// </summary>
		private static void UpdateName(int idInt, string idText)
		{
			// here ids are already loaded without the name
			if (BusinessErrorKinds._ids.ContainsKey(idInt))
			{
				//Set the name
				BusinessErrorKinds._ids[idInt].IdName = idText;
			}
		}

		/// <summary>
		/// Reverse lookup cache, built on a call to GetIdOfName and kept until another type is
		/// named.
		/// </summary>
		private static Dictionary<string, int> _reverseIds = null;

		/// <summary>
		/// On first use after a naming pass, builds the name-to-id cache from the entries with a
		/// non-empty name, then looks the name up with the dictionary's default case-sensitive
		/// comparison. Two ids with the same name would make Add throw ArgumentException, and an
		/// unknown name throws KeyNotFoundException. Example: "DatabaseRef.DeadLock" returns 3002
		/// once DatabaseRef has been queued.
		/// </summary>
		public static int GetIdOfName(string name)
		{
			// The naming pass runs first and may clear the cache, so the rebuild below sees the
			// latest names.
			BusinessErrorKinds.EnsureTypeIsLoaded();

			int result;
			if (BusinessErrorKinds._reverseIds == null)
			{
				BusinessErrorKinds._reverseIds = new Dictionary<string, int>();
				foreach (KeyValuePair<int, BusinessErrorKindsDetail> pair in BusinessErrorKinds._ids)
				{
					BusinessErrorKindsDetail entry = pair.Value;
					if (!String.IsNullOrEmpty(entry.IdName))
					{
						BusinessErrorKinds._reverseIds.Add(entry.IdName, pair.Key);
					}
				}
			}

			if (!BusinessErrorKinds._reverseIds.TryGetValue(name, out result))
			{
                throw new System.Collections.Generic.KeyNotFoundException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ErrorKind name '{0}' not found", name));
			}
			return result;
		}

		/// <summary>
		/// The entry stored for every id. Bases hold fixed bounds and a parent, while kinds hold -1
		/// bounds. The name and parent can change after creation; the bounds cannot.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                public class BusinessErrorKindsDetail
		{
			/// <summary>
			/// Both null and "" mean no name; the naming pass sets it.
			/// </summary>
			private string _idName;
			private readonly int _beginInterval;
			private readonly int _endInterval;
            private int _parentId;
            private static BusinessErrorKindsDetail _empty;

			public int ParentId {
				get { return _parentId; }
				set { _parentId = value; }
			} 

			public string IdName
			{
				get { return this._idName; }
				set { this._idName = value; }
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
			public int BeginInterval
			{
				get { return this._beginInterval; }
			}

			public int EndInterval
			{
				get { return this._endInterval; }
			}

			/// <summary>
			/// Used by GetNewBaseId; the name starts as "" until the naming pass runs.
			/// </summary>
			public BusinessErrorKindsDetail(int beginInterval, int endInterval, int parentId)
			{
				this._beginInterval = beginInterval;
				this._endInterval = endInterval;
				this._idName = "";
				this._parentId = parentId;
			}

			/// <summary>
			/// Empty constructor consider as Empty instance
			/// </summary>
			public BusinessErrorKindsDetail()
			{
				this._idName = null;
				// Both bounds take BusinessErrorKinds.Empty, which is -1 once the outer statics
				// have run. ParentId is not assigned here and stays 0.
				this._endInterval = BusinessErrorKinds.Empty;
				this._beginInterval = BusinessErrorKinds.Empty;
			}

			// Property for representing Empty
			public static BusinessErrorKindsDetail Empty
			{
                                get
                                {
                                    // Created on first read and reused afterwards, so every
                                    // caller, GetNewId included, shares one instance with -1
                                    // bounds.
                                    if (BusinessErrorKindsDetail._empty == null)
                                    {
                                        BusinessErrorKindsDetail._empty = new BusinessErrorKindsDetail();
                                    }
                                    return BusinessErrorKindsDetail._empty;
                                }
			}
		}
		/// <summary>
		/// Sentinel -1 for an unset bound. It is declared before FrameworkBase because static
		/// initializers run in textual order, and the code that reads it while ApplicationBase is
		/// set up would otherwise see 0.
		/// </summary>
		public static readonly int Empty = -1;
		/// <summary>
		/// GetNewBaseId(0, 0, 1000000) returns 0, with interval 0..999999 and parent 0. Every
		/// nested class below builds its bases on this value, and because it is 0, GetNewBaseId
		/// skips the parent-exists check for them.
		/// </summary>
		public static readonly int FrameworkBase = BusinessErrorKinds.GetNewBaseId(0, 0, 1000000);
		/// <summary>
		/// Returns 1000000, with interval 1000000..10999999, which starts just past FrameworkBase's
		/// range.
		/// </summary>
		public static readonly int ApplicationBase = BusinessErrorKinds.GetNewBaseId(0, 1000000, 10000000);


		/// <summary>
		/// In each nested class the base field is declared before the kinds that use it, because
		/// initializers run top to bottom; a base read while still 0 would make GetNewId throw.
		/// FieldRefBase is 1 with range 1..1000, so DateToDate through Right are 2 to 6.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public class FieldRef
		{
			// bases
			public static readonly int FieldRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 1, 1000);
			// Error kinds
			public static readonly int DateToDate = BusinessErrorKinds.GetNewId(FieldRef.FieldRefBase, 1);
			public static readonly int InputFormat = BusinessErrorKinds.GetNewId(FieldRef.FieldRefBase, 2);
			public static readonly int Required = BusinessErrorKinds.GetNewId(FieldRef.FieldRefBase, 3);
			public static readonly int Unicity = BusinessErrorKinds.GetNewId(FieldRef.FieldRefBase, 4);
			public static readonly int Right = BusinessErrorKinds.GetNewId(FieldRef.FieldRefBase, 5);
		}
		
		/// <summary>
		/// EntityRefBase is 1000, with range 1000..1999; ViolationRight is 1001.
		/// </summary>
		public class EntityRef
		{
			// bases
			public static readonly int EntityRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 1000, 1000);
			// Error kinds
			public static readonly int ViolationRight = BusinessErrorKinds.GetNewId(EntityRef.EntityRefBase, 1);
		}

		/// <summary>
		/// RuleBase is 2000, with range 2000..2999; the kinds run from 2001 (EmptyResult) to 2012
		/// (InvalidIBAN).
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public class Rule
		{
			// bases
			public static readonly int RuleBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 2000, 1000);
			// Error kinds
			public static readonly int EmptyResult = BusinessErrorKinds.GetNewId(Rule.RuleBase, 1);
			public static readonly int IO = BusinessErrorKinds.GetNewId(Rule.RuleBase, 2);
			public static readonly int EmailFormat = BusinessErrorKinds.GetNewId(Rule.RuleBase, 3);
			public static readonly int PhoneFaxFormat = BusinessErrorKinds.GetNewId(Rule.RuleBase, 4);
			public static readonly int UrlFormat = BusinessErrorKinds.GetNewId(Rule.RuleBase, 5);
			public static readonly int UnknownParameterName = BusinessErrorKinds.GetNewId(Rule.RuleBase, 6);
			public static readonly int InvalidLength = BusinessErrorKinds.GetNewId(Rule.RuleBase, 7);
			public static readonly int InvalidChar = BusinessErrorKinds.GetNewId(Rule.RuleBase, 8);
			public static readonly int InvalidNumber = BusinessErrorKinds.GetNewId(Rule.RuleBase, 9);
			public static readonly int CountryUndefined = BusinessErrorKinds.GetNewId(Rule.RuleBase, 10);
			public static readonly int InvalidBIC = BusinessErrorKinds.GetNewId(Rule.RuleBase, 11);
			public static readonly int InvalidIBAN = BusinessErrorKinds.GetNewId(Rule.RuleBase, 12);
        }

        /// <summary>
        /// DataBaseRefBase is 3000, with range 3000..3999. Increments 1 to 13 give 3001 to 3013,
        /// and 20 to 26 give 3020 to 3026.
        /// </summary>
        public class DatabaseRef
        {
	        // bases
	        public static readonly int DataBaseRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 3000, 1000);
	        // Error kinds
	        public static readonly int Timeout = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 1);
	        public static readonly int DeadLock = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 2);
	        public static readonly int DatabaseExist = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 3);
	        public static readonly int DatabaseDoesNotExist = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 4);	     
	        public static readonly int ScriptNotFound = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 5);
	        public static readonly int SqlExecutionError = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 6);
	        public static readonly int DatabaseSizeLimitWarning = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 7);
	        public static readonly int DatabaseRefDoesNotExist = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 8);
	        public static readonly int DatabaseCreationFault = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 9);
	        public static readonly int PrimaryKeyError=BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 10);
	        public static readonly int ForeignKeyError=BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 11);
	        public static readonly int ConstraintError=BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 12);
	        public static readonly int OtherSqlErrors=BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 13);
			/// <summary>
			/// Increments need not be consecutive; only the sum and the range end are checked.
			/// </summary>
			public static readonly int AccessorProcessCreateError = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 20);
			public static readonly int AccessorProcessSaveError = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 21);
			public static readonly int AccessorProcessLoadError = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 22);
			public static readonly int ResourceNameBadFormat = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 23);
			public static readonly int ResourceAssemblyLoadError = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 24);
			public static readonly int DeleteCascadeError = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 25);
            public static readonly int DatabaseWrongCollation = BusinessErrorKinds.GetNewId(DatabaseRef.DataBaseRefBase, 26);

        }

	/// <summary>
	/// LookupBase is 4000; HasTooManyItems is 4001.
	/// </summary>
	public class Lookup
        {
	        // bases
			public static readonly int LookupBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 4000, 1000);

	        // Error kinds
	        public static readonly int HasTooManyItems = BusinessErrorKinds.GetNewId(Lookup.LookupBase, 1);
        }

        /// <summary>
        /// BackupSqlRefBase is 5000; ActionException and ActionError are 5001 and 5002.
        /// </summary>
        public class BackupSqlRef
        {
				// bases
				public static readonly int BackupSqlRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 5000, 1000);

				// Error kinds
				public static readonly int ActionException = BusinessErrorKinds.GetNewId(BackupSqlRef.BackupSqlRefBase, 1);
				public static readonly int ActionError = BusinessErrorKinds.GetNewId(BackupSqlRef.BackupSqlRefBase, 2);
		}

		/// <summary>
		/// Six bases start at 6000, 6200, 6400, 6600, 6800 and 6900, with ranges of 200 or 100.
		/// Each kind below names the base it uses, so kinds of different bases are mixed in this
		/// class.
		/// </summary>
		public class BackupServices
        {
			//Bases
			public static int BackupGeneralErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 6000, 200);
			public static int BackupGenerateErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 6200, 200);
			public static int BackupRestoreErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 6400, 200);
			public static int WorkingOnDriveErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 6600, 200);
			public static int SettingsErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 6800, 100);
			public static int HistoryErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 6900, 100);
                
			//Error kinds
			public static readonly int WorkSpaceServeurError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 1);
			/// <summary>
			/// Declaration order of increments does not matter: this one is 6009, while the next
			/// line gives 6002.
			/// </summary>
			public static readonly int WorkSpaceNoSuchDirectoryError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 9);
			public static readonly int LockBaseServeurError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 2);
			public static readonly int UnlockBaseServeurError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 3);
			public static readonly int GetProviderServeurError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 4);			public static readonly int MediumError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 5);
			public static readonly int DataBackupLocationError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 6);


            public static readonly int NoBackupLocationAvailable = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 7);

			public static readonly int UserCanceledWarning = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 8);
			public static readonly int BackupToFindError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 10);

			public static readonly int AvailableSpaceError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 11);
			public static readonly int WorkingFreeSpaceError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 12);
			public static readonly int NoBackupFoundError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 13);
			public static readonly int DataBaseControlError = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 14);

			public static readonly int BackupFilterWarning = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 15);
			public static readonly int BackupFilterExcludedDomainWarning = BusinessErrorKinds.GetNewId(BackupGeneralErrorsBase, 16);


			/// <summary>
			/// WorkingOnDriveErrorsBase kinds start at 6601.
			/// </summary>
			public static readonly int WorkingOnDriveNoSupportError = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 1);
			public static readonly int WorkingOnDriveUnreadableError = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 2);
			public static readonly int WorkingOnDriveClosedSupportError = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 3);
			public static readonly int WorkingOnDriveCompletRewritableSupportError = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 4);
			public static readonly int EraseMediumWarning = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 5);
			public static readonly int WorkingOnDriveCanceledWarning = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 6);
			public static readonly int WorkSpaceDirectoryAsExistingFilePathError = BusinessErrorKinds.GetNewId(WorkingOnDriveErrorsBase, 7);

			/// <summary>
			/// Generate kinds start at 6201; the restore kinds further down start at 6401.
			/// </summary>
			public static readonly int GenerateArgsIncorrect = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 1);
            public static readonly int BackupDownLoadedError = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 2);
            public static readonly int BackupStoredError = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 3);
            public static readonly int BackupGeneratedLocationError = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 4);
			public static readonly int BackupDeleteOldBackupError = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 5);

			public static readonly int BackupTransfertFromServerError = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 6);
			public static readonly int BackupTransfertToServerError = BusinessErrorKinds.GetNewId(BackupGenerateErrorsBase, 7);

			public static readonly int RestoreArgsIncorrect = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 1);
            public static readonly int BackupUnloadedError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 2);
            public static readonly int BackupToRestoreInvalidateError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 3);
			public static readonly int ChangeRemovableMediumError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 4);
			public static readonly int CancelCreateNewDomain = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 5);
			public static readonly int BaseVersionComparedError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 6);

			public static readonly int NoDataSourceToRestoreError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 7);
			public static readonly int DataSourceNotExistError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 8);
			public static readonly int DataSourceVersionComparedError = BusinessErrorKinds.GetNewId(BackupRestoreErrorsBase, 9);
			
			/// <summary>
			/// SettingsErrorsBase is 6800 with range 6800..6899, so increment 24 gives 6824 and any
			/// increment above 99 would throw.
			/// </summary>
			public static readonly int AccessorSettingsCreateError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 1);
			public static int AccessorSettingsLoadError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 2);
			public static readonly int AccessorSettingsSaveError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 3);
			public static int AccessorSettingsUpdateCanceledError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 4);
			public static readonly int AccessorSettingsDeleteError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 5);

			public static readonly int AccessorLocationCreateError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 20);
			public static int AccessorLocationLoadError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 21);
			public static readonly int AccessorLocationSaveError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 22);
			public static readonly int AccessorLocationDeleteError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 23);
			public static int AccessorLocationUpdateCanceledError = BusinessErrorKinds.GetNewId(SettingsErrorsBase, 24);

			/// <summary>
			/// HistoryErrorsBase kinds are 6901 to 6906.
			/// </summary>
			public static int AccessorHistoryCreateError = BusinessErrorKinds.GetNewId(HistoryErrorsBase, 1);
			public static int AccessorHistoryLoadError = BusinessErrorKinds.GetNewId(HistoryErrorsBase, 2);
			public static readonly int AccessorHistorySaveError = BusinessErrorKinds.GetNewId(HistoryErrorsBase, 3);
			public static int AccessorHistoryUpdateCanceledError = BusinessErrorKinds.GetNewId(HistoryErrorsBase, 4);
			public static int AccessorHistoryLoadListExcludedError = BusinessErrorKinds.GetNewId(HistoryErrorsBase, 5);
			public static int AccessorHistoryLoadLastEntryError = BusinessErrorKinds.GetNewId(HistoryErrorsBase, 6);
			}
		
		/// <summary>
		/// Bases start at 7000, 7200, 7400 and 7500. For example, UnknowActionTypeError is 7001 and
		/// AttachedFileOpenError is 7501.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public static class DashBoard
		{
			//Bases
			public static readonly int DashBoardGeneralErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 7000, 200);
			public static readonly int DashBoardServiceErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 7200, 300);
			public static readonly int DashBoardMessageErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 7400, 300);
			public static readonly int DashBoardActionErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 7500, 200);


			//General
			public static readonly int UnknowActionTypeError = BusinessErrorKinds.GetNewId(DashBoardGeneralErrorsBase, 1);

			//Actions
			public static readonly int AttachedFileOpenError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 1);
			public static readonly int AttachedFileDownloadFailedError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 2);
			public static readonly int AttachedFileAdressEmptyError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 3);
			public static readonly int AttachedFileAdressIncorrectError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 4);

			public static readonly int UrlEmptyError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 5);
			public static readonly int UrlIncorrectError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 6);

			public static readonly int DeserializeArgumentError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 7);
			public static readonly int AttachedFileDownloadCanceledError = BusinessErrorKinds.GetNewId(DashBoardActionErrorsBase, 8);
		}

		/// <summary>
		/// Bases sit at 8000, 8100 and 8200, each 100 ids wide. ActionResultError is 8002 and
		/// SendPdfByEmailActionTypeError is 8104.
		/// </summary>
		public static class NativeContextualRubanAction
		{
			//Bases
			public static readonly int GeneralErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 8000, 100);
            public static readonly int ReportErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 8100, 100);
            public static readonly int DesignErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 8200, 100);
 			
            //General
            public static readonly int UnknowActionTypeError = BusinessErrorKinds.GetNewId(GeneralErrorsBase, 1);
            public static readonly int ActionResultError = BusinessErrorKinds.GetNewId(GeneralErrorsBase, 2);
 
            //Report
            public static readonly int PdfExportActionTypeError = BusinessErrorKinds.GetNewId(ReportErrorsBase, 1);
            public static readonly int RefreshActionTypeError = BusinessErrorKinds.GetNewId(ReportErrorsBase, 2);
            public static readonly int StopActionTypeError = BusinessErrorKinds.GetNewId(ReportErrorsBase, 3);
            public static readonly int SendPdfByEmailActionTypeError = BusinessErrorKinds.GetNewId(ReportErrorsBase, 4);
 		}

    
		/// <summary>
		/// DefaultErrorsBase is 8300; its kinds are 8301 to 8303.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public static class ReportingProcess
		{
            //Bases
			public static readonly int DefaultErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 8300, 100);
           	
            public static readonly int CancelGenerationError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 1);
			public static readonly int ExceptionOnGenerationError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 2);
			public static readonly int ExceptionOnDataGridDescriptionError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 3);

		}

		/// <summary>
		/// Four bases sit at 9000, 9100, 9200 and 9300, each 100 ids wide; ScannerAlreadyInUse is
		/// 9214.
		/// </summary>
		public static class DocumentManagementRef
		{
            //Bases
			public static readonly int GeneralErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 9000, 100);
			public static readonly int AttachmentRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 9100, 100);
			public static readonly int ScannerRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 9200, 100);
			public static readonly int GDPicturePdfRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 9300, 100);

			//General
			public static readonly int OutOfMemory = BusinessErrorKinds.GetNewId(GeneralErrorsBase, 1);
			public static readonly int PdfPasswordNeeded = BusinessErrorKinds.GetNewId(GeneralErrorsBase, 2);
			public static readonly int UnknownError = BusinessErrorKinds.GetNewId(GeneralErrorsBase, 3);
			
            //Attachment
			public static readonly int OnGoingChanges = BusinessErrorKinds.GetNewId(AttachmentRefBase, 1);
			
            //Scanner
			public static readonly int AnySelecteFeeder = BusinessErrorKinds.GetNewId(ScannerRefBase, 1);
			public static readonly int AnySelectedScanner = BusinessErrorKinds.GetNewId(ScannerRefBase, 2);
			public static readonly int NoActiveScanner = BusinessErrorKinds.GetNewId(ScannerRefBase, 3);
			public static readonly int ScannerAutoSplitPagesUnavailable = BusinessErrorKinds.GetNewId(ScannerRefBase, 4);
			public static readonly int ScannerConfigurationNotApplied = BusinessErrorKinds.GetNewId(ScannerRefBase, 5);
			public static readonly int ScannerNoDocumentGenerated = BusinessErrorKinds.GetNewId(ScannerRefBase, 6);
			public static readonly int ScannerNoPaperInFeeder = BusinessErrorKinds.GetNewId(ScannerRefBase, 7);
			public static readonly int ScannerNotImplemented = BusinessErrorKinds.GetNewId(ScannerRefBase, 8);
			public static readonly int ScannerProblemWhileSavingFile = BusinessErrorKinds.GetNewId(ScannerRefBase, 9);
			public static readonly int ScannerProblemWhileSelectingFeeder = BusinessErrorKinds.GetNewId(ScannerRefBase, 10);
			public static readonly int ScannerPropertyUnavailable = BusinessErrorKinds.GetNewId(ScannerRefBase, 11);
			public static readonly int ScannerSourceNotOpened = BusinessErrorKinds.GetNewId(ScannerRefBase, 12);
			public static readonly int ScannerTreatmentCanceledByUser = BusinessErrorKinds.GetNewId(ScannerRefBase, 13);
			public static readonly int ScannerAlreadyInUse = BusinessErrorKinds.GetNewId(ScannerRefBase, 14);
			
            //GDPicturePdf
			public static readonly int GDPicturePdfNotImplemented = BusinessErrorKinds.GetNewId(GDPicturePdfRefBase, 1);
			public static readonly int GDPicturePdfPrintingException = BusinessErrorKinds.GetNewId(GDPicturePdfRefBase, 2);
			public static readonly int GDPicturePdfPrintingError = BusinessErrorKinds.GetNewId(GDPicturePdfRefBase, 3);
			public static readonly int GDPicturePdfLoadFileError = BusinessErrorKinds.GetNewId(GDPicturePdfRefBase, 4);

		}

		/// <summary>
		/// IORefBase is 10000 with range 10000..10199; ThrownError, at increment 199, takes the
		/// last id of that range.
		/// </summary>
		public static class IORef
		{
			//Base
			public static readonly int IORefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 10000, 200);
			
			//Error kinds
			public static readonly int ArgumentError = BusinessErrorKinds.GetNewId(IORefBase, 1);
			public static readonly int ArgumentNullError = BusinessErrorKinds.GetNewId(IORefBase, 2);
			public static readonly int CopyDirectoryNotFoundError = BusinessErrorKinds.GetNewId(IORefBase, 3);
	        public static readonly int CopyIOError = BusinessErrorKinds.GetNewId(IORefBase, 4);
	        public static readonly int NotSupportedError = BusinessErrorKinds.GetNewId(IORefBase, 5);
	        public static readonly int PathTooLongError = BusinessErrorKinds.GetNewId(IORefBase, 6);
	        public static readonly int SecurityError = BusinessErrorKinds.GetNewId(IORefBase, 7);
	        public static readonly int UnauthorizedAccessError = BusinessErrorKinds.GetNewId(IORefBase, 8);
			public static readonly int NotExistsError = BusinessErrorKinds.GetNewId(IORefBase, 9);
			public static readonly int NotADirectoryError = BusinessErrorKinds.GetNewId(IORefBase, 10);
			public static readonly int DeleteDirectoryNotFoundError = BusinessErrorKinds.GetNewId(IORefBase, 11);
	        public static readonly int DeleteIOError = BusinessErrorKinds.GetNewId(IORefBase, 12);
			public static readonly int CreateDirectoryNotFoundError = BusinessErrorKinds.GetNewId(IORefBase, 13);
	        public static readonly int CreateIOError = BusinessErrorKinds.GetNewId(IORefBase, 14);
			public static readonly int MoveDirectoryNotFoundError = BusinessErrorKinds.GetNewId(IORefBase, 15);
	        public static readonly int MoveIOError = BusinessErrorKinds.GetNewId(IORefBase, 16);
			public static readonly int RenameCanceled = BusinessErrorKinds.GetNewId(IORefBase, 17);
			public static readonly int SafeFileNameEmpty = BusinessErrorKinds.GetNewId(IORefBase, 18);
			public static readonly int NotMatchFileName = BusinessErrorKinds.GetNewId(IORefBase, 19);
			public static readonly int PlatformNotSupportedError = BusinessErrorKinds.GetNewId(IORefBase, 20);
			public static readonly int NotEqualsError = BusinessErrorKinds.GetNewId(IORefBase, 21);
			public static readonly int ThrownError = BusinessErrorKinds.GetNewId(IORefBase, 199);
		}
		
        /// <summary>
        /// DefaultErrorsBase is 11000 with range 11000..11199; for example, ReceiverVoid is 11101
        /// and MessageAuthorization is 11156.
        /// </summary>
        public static class Message
        {
            //Bases
            public static readonly int DefaultErrorsBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 11000, 200);

			public static readonly int ParametersIdRequired = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 1);
			public static readonly int ParametersIdInListRequired = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 2);
			public static readonly int SizeFileTooLarge = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 3);
			public static readonly int TotalSizeFilesTooLarge = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 8);
			public static readonly int ReceiverRequired = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 4);
			public static readonly int IdParameterNotFound = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 7);
			public static readonly int DeleteModelNotPossible = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 5);
			public static readonly int SignatureNameRequired = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 6);
			public static readonly int SignatureContentRequired = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 9);

			public static readonly int ReceiverVoid = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 101);
			public static readonly int ReceiverDuplicated = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 102);
			public static readonly int ReceiverWithoutContact = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 103);
            public static readonly int MessageVoid = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 121);
            public static readonly int SmtpPreparationError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 122);
			public static readonly int SmtpConnectionError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 123);
			public static readonly int SmtpSendError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 124);
			public static readonly int ObjectVoid = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 125);
			public static readonly int MapiPreparationError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 126);
			public static readonly int MapiSendError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 127);
			public static readonly int OutlookSendError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 128);
			public static readonly int MessageSendProjectCancel = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 129);

			public static readonly int AttachmentVoid = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 141);
			public static readonly int AttachmentVoidError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 142);
			public static readonly int AttachmentControlError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 143);


			public static readonly int MessageContextVoid = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 151);
			public static readonly int SendMessageVoidContentError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 152);
			public static readonly int SendMessageChannelError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 153);

			public static readonly int SendMessageWSError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 154);
			public static readonly int SendMessageIIError = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 155);
			public static readonly int MessageAuthorization = BusinessErrorKinds.GetNewId(DefaultErrorsBase, 156);
        }

        /// <summary>
        /// DeploymentRefBase is 12000; its kinds are 12001 to 12003.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public static class DeploymentRef
		{
            //Base
			public static readonly int DeploymentRefBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 12000, 200);

			public static readonly int CompatibilityBreakingServicesRevision = BusinessErrorKinds.GetNewId(DeploymentRefBase, 1);
			public static readonly int UpdaterDisabled = BusinessErrorKinds.GetNewId(DeploymentRefBase, 2);
			public static readonly int CancelUpdateOnNetworkClient = BusinessErrorKinds.GetNewId(DeploymentRefBase, 3);
			

		}

		/// <summary>
		/// WebApiHostBase is 0 + 120201 = 120201, with range 120201..120250; FileNotFound is
		/// 120204.
		/// </summary>
		public static class WebApiHostRef
		{
			//Base
			public static readonly int WebApiHostBase = BusinessErrorKinds.GetNewBaseId(BusinessErrorKinds.FrameworkBase, 120201, 50);

			//Error kinds
			public static readonly int MountingWebServerError = BusinessErrorKinds.GetNewId(WebApiHostBase, 1);
			public static readonly int UnmountingWebServerError = BusinessErrorKinds.GetNewId(WebApiHostBase, 2);
			public static readonly int FileNotFound = BusinessErrorKinds.GetNewId(WebApiHostBase, 3);
		}
	}
}
