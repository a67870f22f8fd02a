namespace Lanlavik.Data
{
	using System;
	#region all code generated [ConfigQuality="VERIFIED"]

	/// <summary>
	/// Specifies description information for a Enum value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class EnumValueDescriptionAttribute : Attribute
	{
		#region Private and Protected attributes

		private readonly string _resourceId;
		private readonly Resources.ResourcesSource _resourceSource;
		private readonly string _dataValue;
		/// <summary>
		/// Int32.MinValue means no numeric value was given; only the numeric constructors change
		/// it.
		/// </summary>
		private readonly int _numericValue = Int32.MinValue;
		/// <summary>
		/// Members are shown in lookups unless a declaration sets this to false.
		/// </summary>
		private bool _visibleInLookup = true;

		#region EnumValueDescriptionAttribute param attributes.
		/// <summary>
		/// Ten parameter slots, 0 to 9, hold format arguments for the resource string;
		/// ParametersCount says how many are read.
		/// </summary>
		private object _param0, _param1, _param2, _param3, _param4, _param5, _param6, _param7, _param8, _param9; // Param 0 à 9
		#endregion

		#endregion

		#region Propriétés
		/// <summary>
		/// Gets or sets a value indicating whether [visible in lookup]. The default value is True.
		/// </summary>
		/// <value><c>true</c> if [visible in lookup]; otherwise, <c>false</c>.</value>
		public bool VisibleInLookup
		{
			get { return _visibleInLookup; }
			set { _visibleInLookup = value; }
		}

		/// <summary>
		/// Gets the source for retreive the resource ID.
		/// </summary>
		public Resources.ResourcesSource ResourceSource
		{
			get { return _resourceSource; }
		}

		/// <summary>
		/// Retrieves a value indicating the Resources ID of the enum. ( like "RF.SM.1" in the .resx)
		/// </summary>
		public string ResourceId
		{
			get { return _resourceId; }
		}

		/// <summary>
		/// Gets the numeric value.
		/// </summary>
		public int NumericValue
		{
			get { return _numericValue; }
		}

		/// <summary>
		/// Gets the real database value which is assignable to this member
		/// </summary>
		public string DataValue
		{
			get { return _dataValue; }
		}

		/// <summary>
		/// Gets or sets the param  0 value.
		/// </summary>
		/// <value>The param  0 value.</value>
		public object Param0
		{
			get { return _param0; }
			set { _param0 = value; }
		}

		/// <summary>
		/// Gets or sets the param  1 value.
		/// </summary>
		/// <value>The param  1 value.</value>
		public object Param1
		{
			get { return _param1; }
			set { _param1 = value; }
		}

		/// <summary>
		/// Gets or sets the param  2 value.
		/// </summary>
		/// <value>The param  2 value.</value>
		public object Param2
		{
			get { return _param2; }
			set { _param2 = value; }
		}

		/// <summary>
		/// Gets or sets the param  3 value.
		/// </summary>
		/// <value>The param  3 value.</value>
		public object Param3
		{
			get { return _param3; }
			set { _param3 = value; }
		}

		/// <summary>
		/// Gets or sets the param  4 value.
		/// </summary>
		/// <value>The param  4 value.</value>
		public object Param4
		{
			get { return _param4; }
			set { _param4 = value; }
		}

		/// <summary>
		/// Gets or sets the param  5 value.
		/// </summary>
		/// <value>The param  5 value.</value>
		public object Param5
		{
			get { return _param5; }
			set { _param5 = value; }
		}

		/// <summary>
		/// Gets or sets the param  6 value.
		/// </summary>
		/// <value>The param  6 value.</value>
		public object Param6
		{
			get { return _param6; }
			set { _param6 = value; }
		}

		/// <summary>
		/// Gets or sets the param  7 value.
		/// </summary>
		/// <value>The param  7 value.</value>
		public object Param7
		{
			get { return _param7; }
			set { _param7 = value; }
		}

		/// <summary>
		/// Gets or sets the param  8 value.
		/// </summary>
		/// <value>The param  8 value.</value>
		public object Param8
		{
			get { return _param8; }
			set { _param8 = value; }
		}

		/// <summary>
		/// Gets or sets the param  9 value.
		/// </summary>
		/// <value>The param  9 value.</value>
		public object Param9
		{
			get { return _param9; }
			set { _param9 = value; }
		}

		/// <summary>
		/// Gets or sets the parameters count.
		/// </summary>
		/// <value>The parameters count.</value>
		public int ParametersCount
		{
			// This is not computed from the Param values; it must be set on the attribute to match
			// the parameters in use.
			get;
			set;
		}
		#endregion

	
		/// <summary>
		/// Initializes a new instance of the <see cref="EnumValueDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceid">The resourceid.</param>
		public EnumValueDescriptionAttribute(string resourceid)
		{
			// Every other constructor chains here, so ApplicationResources is the source unless a
			// source argument overrides it.
			_resourceId = resourceid;
#pragma warning disable 618
			_resourceSource = Resources.ResourcesSource.ApplicationResources;
#pragma warning restore 618
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumValueDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceid">The resourceid.</param>
		/// <param name="source">The source.</param>
		public EnumValueDescriptionAttribute(string resourceid, Resources.ResourcesSource source)
			: this(resourceid)
		{
			_resourceSource = source;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumValueDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceid">The resourceid.</param>
		/// <param name="dataValue">The data value.</param>
		public EnumValueDescriptionAttribute(string resourceid, string dataValue)
			: this(resourceid)
		{
			// Setting a data value leaves the numeric value at Int32.MinValue; a member gets one
			// or the other through these constructors.
			_dataValue = dataValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumValueDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceid">The resourceid.</param>
		/// <param name="source">The source.</param>
		/// <param name="dataValue">The data value.</param>
		public EnumValueDescriptionAttribute(string resourceid, Resources.ResourcesSource source, string dataValue)
			: this(resourceid, source)
		{
			_dataValue = dataValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumValueDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceid">The resourceid.</param>
		/// <param name="numericValue">The data value.</param>
		public EnumValueDescriptionAttribute(string resourceid, int numericValue)
			: this(resourceid)
		{
			_numericValue = numericValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumValueDescriptionAttribute"/> class.
		/// </summary>
		/// <param name="resourceid">The resourceid.</param>
		/// <param name="source">The source.</param>
		/// <param name="numericValue">The data value.</param>
		public EnumValueDescriptionAttribute(string resourceid, Resources.ResourcesSource source, int numericValue)
			: this(resourceid, source)
		{
			_numericValue = numericValue;
		}
	}
	#endregion
}
