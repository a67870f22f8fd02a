using System;
using System.Globalization;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Represents an empty identifier instance whose value depends on calling thread's current culture.
    /// <para>This class is a helper used by serialization.</para>
    /// </summary>
    internal sealed class NamedObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedObject"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <em>name</em> is null or empty.</exception>
        public NamedObject(string name)
        {
            // An empty name is refused as well as null, which ToString relies on when it reads
            // Name[0].
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        #endregion Properties

        #region Overriden Methods

        public override string ToString()
        {
            // The exact name "Null", compared case-sensitively, renders as an empty string.
            if (Name.Equals("Null"))
            {
                return string.Empty;
            }

            // A name that already starts with '{' is shown as it is; any other name is wrapped in
            // braces, so "Id" becomes "{Id}".
            return (Name[0] == '{') ? Name : String.Format(CultureInfo.InvariantCulture, "{{{0}}}", Name);
        }

        #endregion Overriden Methods
    }
}
