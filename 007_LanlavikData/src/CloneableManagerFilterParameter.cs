using System;

namespace Lanlavik.Data
{
	/// <summary>
	/// Describes a filter on a property of a host type.
	/// </summary>
	public class CloneableManagerFilterParameter
	{
        private readonly Type _hostType;

	    private readonly string _propertyName;
        /// <summary>
        /// Initializes a new instance of the <see cref="CloneableManagerFilterParameter"/> class.
        /// </summary>
        public CloneableManagerFilterParameter(Type hostType, string propertyName)
	    {
	        this._hostType = hostType;
	        this._propertyName = propertyName;
	    }

        /// <summary>
        /// Gets the type of the host.
        /// </summary>
	    public Type HostType
	    {
	        get { return this._hostType; }
	    }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
	    public string PropertyName
	    {
	        get { return this._propertyName; }
	    }
	}
}
