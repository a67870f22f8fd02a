namespace Lanlavik.Data.Process
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// IdProcess is serialized through its backing field so the write-once rule in the setter is
	/// not involved on deserialization.
	/// </summary>
	[DataContract]
	public class ProcessStatus
	{
		/// <summary>
		/// Gets or sets the identifier.
		/// Initialized and Set once from this class
		/// </summary>
		/// <value>The identifier.</value>
		[DataMember(Name = "IdProcess")]
		private Guid? _idProcess;

		/// <summary>
		/// Gets or sets the identifier.
		/// <see cref="_idProcess"/> is instantiated with a new identifier once the setter is called
		/// Value can only be set once to avoid any modification by others and disruption.
		/// </summary>
		/// <value>The identifier.</value>
		public Guid IdProcess
		{
			// Reading before any identifier has been assigned throws, because the nullable field
			// has no value.
			get { return this._idProcess.Value; }
			set
			{
				// The first assignment wins; later assignments are silently ignored rather than
				// rejected.
				if(!this._idProcess.HasValue)
				{
					this._idProcess = value;
				}
			}
		}

		/// <summary>
		/// Gets the worktask description.
		/// </summary>
		/// <value>The worktask.</value>
		[DataMember]
		public string Label { get; set; }

		/// <summary>
		/// Gets the state.
		/// </summary>
		/// <value>The state.</value>
		[DataMember]
		public WorkStateProcessus State { get; set; }

		/// <summary>
		/// Gets a value indicating whether [last request].
		/// </summary>
		/// <value><c>true</c> if [last request]; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool LastRequest { get; set; }

		/// <summary>
		/// Gets the starting date.
		/// </summary>
		/// <value>The starting date.</value>
		[DataMember]
		public DateTime? StartingDate { get; set; }

		/// <summary>
		/// Gets the step start.
		/// </summary>
		/// <value>The step start.</value>
		[DataMember]
		public long? StepStart { get; set; }

		/// <summary>
		/// Gets the step end.
		/// </summary>
		/// <value>The step end.</value>
		[DataMember]
		public long? StepEnd { get; set; }

		/// <summary>
		/// Gets the step current.
		/// </summary>
		/// <value>The step cur.</value>
		[DataMember]
		public long? StepCur { get; set; }

		/// <summary>
		/// Gets the percentage of the task completed.
		/// </summary>
		/// <value>The rate.</value>
		[DataMember]
		public double Rate { get; set; }

		/// <summary>
		/// Gets the task's details.
		/// </summary>
		/// <value>The details.</value>
		[DataMember]
		public string Details { get; set; }

		/// <summary>
		/// Gets a value indicating whether [progress unlimited].
		/// </summary>
		/// <value><c>true</c> if [progress unlimited]; otherwise, <c>false</c>.</value>
		public bool ProgressUnlimited
		{
			// Progress counts as unlimited only when a step bound is missing and Rate is negative,
			// e.g. StepStart null with Rate -1 gives true, while both bounds set always gives
			// false whatever the Rate.
			get { return !this.StepStart.HasValue || !this.StepEnd.HasValue ? (this.Rate < 0) : false; }
		}
	}
}
