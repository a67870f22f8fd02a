namespace Lanlavik.Data.MetaData
{
	using System;

	/// <summary>
	/// Use to add notification options to a source property or to a depend on property.
	/// </summary>
	public sealed class NotifyPropertyChangedOptionsAttribute : Attribute
	{
		private readonly bool _isNotifyDependOn;
		/// <summary>
		/// Defaults to true, so the parameterless constructor requests automatic raise without
		/// depend-on notification.
		/// </summary>
		private readonly bool _isAutomaticRaise = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="NotifyPropertyChangedOptionsAttribute"/> class.
		/// </summary>
		public NotifyPropertyChangedOptionsAttribute()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NotifyPropertyChangedOptionsAttribute"/> class.
		/// </summary>
		/// <param name="isAutomaticRaise">When initialized with <c>true</c>, always raise PropertyChanged on target.</param>
		public NotifyPropertyChangedOptionsAttribute(bool isAutomaticRaise) : this(isAutomaticRaise, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NotifyPropertyChangedOptionsAttribute"/> class.
		/// </summary>
		/// <param name="isAutomaticRaise">When initialized with <c>true</c>, always raise PropertyChanged on target.</param>
		/// <param name="isNotifyDependOn">When intialized with <c>true</c>, raise Property Changed on SourceProperty from depend on.</param>
		public NotifyPropertyChangedOptionsAttribute(bool isAutomaticRaise, bool isNotifyDependOn)
		{
			this._isAutomaticRaise = isAutomaticRaise;
			this._isNotifyDependOn = isNotifyDependOn;
		}

		/// <summary>
		/// Gets a value indicating whether to always notify a property changed on SourceProperty.
		/// </summary>
		/// <value>
		///   <c>true</c> if the SourceProperty is always notified when its value is changed, otherwise <c>false</c>.
		/// </value>
		public bool IsAutomaticRaise
		{
			get { return this._isAutomaticRaise; }
		}

		/// <summary>
		/// Gets a value indicating whether to notify a property changed on origin if the property source has changed.
		/// </summary>
		/// <value>
		///   <c>true</c> if Origin property is notified when source is changed, otherwise <c>false</c>.
		/// </value>
		public bool IsNotifyDependOn
		{
			get { return this._isNotifyDependOn; }
		}
	}
}
