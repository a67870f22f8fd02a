namespace Lanlavik.Data.MetaData
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Reflection;
	using Lanlavik.ComponentModel;
	using Lanlavik.Data.PropertyDescription;

	/// <summary>
	/// Per wrapper/wrapped type pair: notification registrations, property dependencies and the
	/// descriptors used to read either side.
	/// </summary>
	internal class EditableAdapterMetaData
	{
		#region Fields and properties

		/// <summary>
		/// All properties on wrapper that are registered to be Notifiable
		/// </summary>
		private readonly HashSet<PropertyInfo> _allKnownProperties;

		/// <summary>
		/// All properties on wrapper that are registered to be Notifiable with automatic raise (prop changed)
		/// </summary>
		private readonly HashSet<PropertyInfo> _allKnownPropertiesWithAutomaticRaisePropertyChangedEvent;

		/// <summary>
		/// All properties on wrapper that are registered to be Notifiable with notify on depend on property
		/// </summary>
		private readonly HashSet<PropertyInfo> _allKnownPropertiesWithNotifyDependOnProperty;

		/// <summary>
		/// getsersinfos
		/// </summary>
		protected Dictionary<string, PropertyInfo> _propertyInfoByName;

		/// <summary>
		/// list of properties dependencies used by the class. PropInfo, dependencies informations * 
		/// </summary>
		private readonly Dictionary<string, HashSet<PropertyInfo>> _allPropertiesDependOn;

		/// <summary>
		/// all dependencies on UIcultureChanged of all properties on the object.
		/// </summary>
		private readonly HashSet<string> _allDependOnUICulture;

		/// <summary>
		/// All properties depending on others on the wrapper object.
		/// </summary>
		private readonly HashSet<PropertyInfo> _allDependOn;

		/// <summary>
		/// All viewfrom properties
		/// </summary>
		private readonly HashSet<PropertyInfo> _allPropertiesViewFrom = new HashSet<PropertyInfo>();

		/// <summary>
		/// Gets all properties depending on others on the wrapper object that are ViewFrom descriptor.
		/// </summary>
		/// <value>All dependson.</value>
		public HashSet<PropertyInfo> AllPropertiesViewFrom
		{
			get { return this._allPropertiesViewFrom; }
		}

		/// <summary>
		/// Properties' descriptor on the wrapped class
		/// </summary>
		private readonly ITypeDescriptor _wrapperTypeDescriptor;

		private readonly ITypeDescriptor _wrappedTypeDescriptor;

		/// <summary>
		/// These three maps are not copied by the copy constructor, so a copy starts with them
		/// empty.
		/// </summary>
		private readonly Dictionary<string, PropertyInfo> _wrappedProperties = new Dictionary<string, PropertyInfo>();
		private readonly Dictionary<string, PropertyInfo> _wrapperProperties = new Dictionary<string, PropertyInfo>();
		private readonly Dictionary<string, InputPropertyDescriptorBase> _propertiesDescriptor = new Dictionary<string, InputPropertyDescriptorBase>();

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableAdapterMetaData"/> class.
		/// </summary>
		/// <param name="wrapperType">The wrapper type.</param>
		/// <param name="wrappedType">The wrapped type.</param>
		public EditableAdapterMetaData(Type wrapperType, Type wrappedType)
		{
			// Sets must exist before any registration; these fields are readonly.
			this._allKnownProperties = new HashSet<PropertyInfo>();
			this._allKnownPropertiesWithAutomaticRaisePropertyChangedEvent = new HashSet<PropertyInfo>();
			this._allKnownPropertiesWithNotifyDependOnProperty = new HashSet<PropertyInfo>();
			this._propertyInfoByName = new Dictionary<string, PropertyInfo>();
			this._allPropertiesDependOn = new Dictionary<string, HashSet<PropertyInfo>>();
			this._allDependOnUICulture = new HashSet<string>();

			this._allDependOn = new HashSet<PropertyInfo>();

			// Descriptors come from the shared manager, so copies and other instances of the same
			// types see the same descriptor objects.
			this._wrapperTypeDescriptor = TypeDescriptorManager.GetInstance(wrapperType);
			this._wrappedTypeDescriptor = TypeDescriptorManager.GetInstance(wrappedType);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableAdapterMetaData"/> class.
		/// </summary>
		/// <param name="metaData">The meta data.</param>
		internal EditableAdapterMetaData(EditableAdapterMetaData metaData)
		{
			// Sets are copied so registrations on the copy stay separate from the source.
			this._allKnownProperties = new HashSet<PropertyInfo>(metaData._allKnownProperties);
			this._allKnownPropertiesWithAutomaticRaisePropertyChangedEvent = new HashSet<PropertyInfo>(metaData._allKnownPropertiesWithAutomaticRaisePropertyChangedEvent);
			this._allKnownPropertiesWithNotifyDependOnProperty =
				new HashSet<PropertyInfo>(metaData._allKnownPropertiesWithNotifyDependOnProperty);
			this._propertyInfoByName = new Dictionary<string, PropertyInfo>(metaData._propertyInfoByName);
			// Only the outer map is copied; the inner dependency sets are shared with the source,
			// so adding to one through AllPropertiesDependOn shows in both.
			this._allPropertiesDependOn = new Dictionary<string, HashSet<PropertyInfo>>(metaData._allPropertiesDependOn);
			this._allDependOnUICulture = new HashSet<string>(metaData._allDependOnUICulture);
			this._allDependOn = new HashSet<PropertyInfo>(metaData.AllDependOn);

			// Type descriptors are shared by reference with the source.
			this._wrapperTypeDescriptor = metaData._wrapperTypeDescriptor;
			this._wrappedTypeDescriptor = metaData._wrappedTypeDescriptor;
		}

		/// <summary>
		/// Registers properties for notifications.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="isAutomaticRaisePropertyChangedEvent">if set to <c>true</c> [is automatic raise property changed event].</param>
		/// <param name="isNotifyDependOnProperty">if set to <c>true</c> [is notify depend on property].</param>
		internal void RegisterPropertyForNotifications(PropertyInfo property, bool isAutomaticRaisePropertyChangedEvent, bool isNotifyDependOnProperty)
		{
			// A property is added here even when both flags are false; the sets ignore duplicates.
			this._allKnownProperties.Add(property);
			if(isAutomaticRaisePropertyChangedEvent)
			{
				this._allKnownPropertiesWithAutomaticRaisePropertyChangedEvent.Add(property);
			}

			if(isNotifyDependOnProperty)
			{
				this._allKnownPropertiesWithNotifyDependOnProperty.Add(property);
			}
		}

		/// <summary>
		/// Gets the name of the property info by.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns>The property info</returns>
		public PropertyInfo GetPropertyInfoByName(string propertyName)
		{
			PropertyInfo value;
			// Returns null for an unknown name.
			this._propertyInfoByName.TryGetValue(propertyName, out value);
			return value;
		}

		/// <summary>
		/// Contains the propertyInfo.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns><c>true</c> if there is a PropertyInfo for the specified property name; otherwise, <c>false</c>.</returns>
		public bool ContainsPropertyInfoByName(string propertyName)
		{
			return this._propertyInfoByName.ContainsKey(propertyName);
		}

		/// <summary>
		/// Returns true if the is PropertyInfo for the name is already stored in this property depend on action.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns><c>true</c> if the PropertyInfo for this property name is stored, otherwise <c>false</c>.</returns>
		public bool VerifyDependOn(string propertyName)
		{
			return this._allPropertiesDependOn.ContainsKey(propertyName);
		}

		/// <summary>
		/// Return True if there is no stored propertyInfos.
		/// </summary>
		/// <returns><c>true</c> when the dependOn is empty.</returns>
		public bool IsEmptyAllPropertiesDependOn()
		{
			return this._allPropertiesDependOn.Count == 0;
		}

		/// <summary>
		/// Returns all property info(s) depending to this.propertyName (push).
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns>The properties's dependencies.</returns>
		public HashSet<PropertyInfo> AllPropertiesDependOn(string propertyName)
		{
			// Unlike VerifyDependOn, this creates and stores an empty set for an unknown name, so
			// calling it makes VerifyDependOn true and IsEmptyAllPropertiesDependOn false.
			HashSet<PropertyInfo> value;
			this._allPropertiesDependOn.TryGetValue(propertyName, out value);
			if(value == null)
			{
				value = new HashSet<PropertyInfo>();
				this._allPropertiesDependOn[propertyName] = value;
			}

			return value;
		}

		/// <summary>
		/// Gets all possible depend on modifications.
		/// </summary>
		/// <value>All depend on.</value>
		public HashSet<PropertyInfo> AllDependOn
		{
			get { return this._allDependOn; }
		}

		/// <summary>
		/// Gets all depend on modifications.
		/// </summary>
		/// <value>The depend on UI culture.</value>
		public HashSet<string> AllDependOnUICulture
		{
			get { return this._allDependOnUICulture; }
		}

		/// <summary>
		/// Gets all known properties to stack notify.
		/// </summary>
		/// <value>All known properties.</value>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public HashSet<PropertyInfo> AllKnownProperties
		{
			get { return this._allKnownProperties; }
		}

		/// <summary>
		/// Gets all known properties stack notify for property changed with automatic raise.
		/// </summary>
		/// <value>All known properties with automatic raise property changed event.</value>
		public HashSet<PropertyInfo> AllKnownPropertiesWithAutomaticRaisePropertyChangedEvent
		{
			get { return this._allKnownPropertiesWithAutomaticRaisePropertyChangedEvent; }
		}

		/// <summary>
		/// Gets all known properties stack notify for notify on depend on property.
		/// </summary>
		/// <value>All known properties with notify depend on property.</value>
		public HashSet<PropertyInfo> AllKnownPropertiesWithNotifyDependOnProperty
		{
			get { return this._allKnownPropertiesWithNotifyDependOnProperty; }
		}

		internal FastPropertyDescriptor CreatePropertyDescriptorOnWrapped(PropertyInfo property)
		{
			var descriptor = this._wrappedTypeDescriptor.GetOrCreateFastPropertyDescriptor(property);

			// The first PropertyInfo recorded for a name is kept; a later descriptor with the same
			// name on either type does not replace it.
			if(descriptor != null && !this._propertyInfoByName.ContainsKey(descriptor.Name))
			{
				this._propertyInfoByName[descriptor.Name] = descriptor.PropertyInfo;
			}

			return descriptor;
		}

		internal FastPropertyDescriptor CreatePropertyDescriptorOnWrapper(PropertyInfo property)
		{
			var descriptor = this._wrapperTypeDescriptor.GetOrCreateFastPropertyDescriptor(property);

			if(descriptor != null && !this._propertyInfoByName.ContainsKey(descriptor.Name))
			{
				this._propertyInfoByName[descriptor.Name] = descriptor.PropertyInfo;
			}

			return descriptor;
		}

		internal void RegisterFastPropertyDescriptorOnWrapper(FastPropertyDescriptor descriptor)
		{
			// A descriptor whose name the wrapper already knows is ignored, and then the name map
			// is left unchanged too.
			if(!this._wrapperTypeDescriptor.ContainsKey(descriptor.Name))
			{
				this._wrapperTypeDescriptor.RegisterDescriptor(descriptor);
				if(!this._propertyInfoByName.ContainsKey(descriptor.Name))
				{
					this._propertyInfoByName[descriptor.Name] = descriptor.PropertyInfo;
				}
			}
		}

		public PropertyDescriptor GetPropertyDescriptor(PropertyInfo propertyInfo)
		{
			PropertyDescriptor value;
			// Properties declared on the wrapped type or one of its base types resolve through the
			// wrapped descriptor, all others through the wrapper.
			Type ownerType = propertyInfo.DeclaringType;
			Type wrappedType = this._wrappedTypeDescriptor.OwnerType;
			if(ownerType == wrappedType || wrappedType.IsSubclassOf(ownerType))
			{
				// The TryGet result is not checked, so an unknown name returns null.
				this._wrappedTypeDescriptor.TryGetDescriptor(propertyInfo.Name, out value);
			}
			else
			{
				this._wrapperTypeDescriptor.TryGetDescriptor(propertyInfo.Name, out value);
			}

			return value;
		}

		public List<PropertyDescriptor> PropertyDescriptorsOnWrapper
		{
			get
			{
				List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();

				foreach(IMemberDescriptor memberDescriptor in this._wrapperTypeDescriptor.MemberDescriptors)
				{
					PropertyDescriptor descriptor = memberDescriptor as PropertyDescriptor;
					if(descriptor != null)
					{
						propertyDescriptors.Add(descriptor);
					}
				}

				return propertyDescriptors;
			}
		}

		public virtual List<PropertyDescriptor> AllPropertyDescriptors
		{
			get
			{
				// Wrapper descriptors come first, so they keep precedence in the combined list.
				List<PropertyDescriptor> propertyDescriptors = this.PropertyDescriptorsOnWrapper;

				foreach(IMemberDescriptor memberDescriptor in this._wrappedTypeDescriptor.MemberDescriptors)
				{
					PropertyDescriptor descriptor = memberDescriptor as PropertyDescriptor;
					// Duplicates are excluded by descriptor equality, not by name, so a wrapped
					// property with the same name as a wrapper one can still appear twice.
					if(descriptor != null && !propertyDescriptors.Contains(descriptor))
					{
						propertyDescriptors.Add(descriptor);
					}
				}

				return propertyDescriptors;
			}
		}

		public Dictionary<string, PropertyInfo> WrappedProperties
		{
			get { return this._wrappedProperties; }
		}

		public PropertyInfo GetWrappedProperty(string propertyName)
		{
			PropertyInfo value;
			this._wrappedProperties.TryGetValue(propertyName, out value);
			return value;
		}

		public Dictionary<string, PropertyInfo> WrapperProperties
		{
			get { return this._wrapperProperties; }
		}

		public PropertyInfo GetWrapperProperty(string propertyName)
		{
			PropertyInfo value;
			this._wrapperProperties.TryGetValue(propertyName, out value);
			return value;
		}

		public Dictionary<string, InputPropertyDescriptorBase> InputPropertiesDescriptor
		{
			get
			{
				return this._propertiesDescriptor;
			}
		}

		public bool TryGetInputPropertyDescriptor(string propertyName, out InputPropertyDescriptorBase propertyDescriptor)
		{
			return this._propertiesDescriptor.TryGetValue(propertyName, out propertyDescriptor);
		}

		internal void RegisterInputPropertyDescriptor(string propertyName, InputPropertyDescriptorBase propertyDescriptor)
		{
			// A descriptor named "this" does not replace a name that is already registered.
			if(string.Equals(propertyDescriptor.Name, "this", StringComparison.Ordinal) && this._propertiesDescriptor.ContainsKey(propertyName))
			{
				return;
			}

			if(this._propertiesDescriptor.ContainsKey(propertyName))
			{
				InputPropertyDescriptorBase oldDescriptor;
				this._propertiesDescriptor.TryGetValue(propertyName, out oldDescriptor);
			}

			// Any name registered before, other than through the "this" case above, is replaced
			// here.
			this._propertiesDescriptor[propertyName] = propertyDescriptor;
		}
	}
}
