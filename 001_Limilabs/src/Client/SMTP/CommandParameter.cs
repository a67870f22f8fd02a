namespace Limilabs.Client.SMTP
{
    /// <summary>
    /// Represents SMTP command parameter, take a look at RFC 2821
    /// Example command: VRFY John@example.internet
    /// </summary>
    public class CommandParameter
    {
        /// <summary>
        /// Gets parameter name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }
        /// <summary>
        /// Gets parameter value.
        /// </summary>
        /// <value>The value.</value>
        public string Value { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandParameter"/> class.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public CommandParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Renders NAME=VALUE, for example NOTIFY=SUCCESS,FAILURE. No escaping is applied.
        /// </summary>
        internal string Render()
        {
            return string.Format("{0}={1}", Name, Value);
        }
    }
}
