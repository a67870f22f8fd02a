using System.Collections.Generic;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// The custom properties sent with a tracked event, metric or exception.
    /// </summary>
    public abstract class TraceParametersBase
    {
        private readonly IDictionary<string, string> _properties = new Dictionary<string, string>();

        public IDictionary<string, string> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Adds the property, or replaces its value when it is already set.
        /// </summary>
        public void SetProperty(string name, string value)
        {
            _properties[name] = value;
        }
    }
}
