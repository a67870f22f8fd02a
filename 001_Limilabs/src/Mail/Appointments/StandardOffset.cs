using System;

namespace Limilabs.Mail.Appointments {
    /// <summary>
    /// Represents "StandardOffset" element in iCalendar.
    /// </summary>
    [Serializable]
    public class StandardOffset : BaseTimeZoneOffset {
        /// <summary>
        /// Initializes a new instance of the <see cref="StandardOffset" /> class.
        /// </summary>
        public StandardOffset() : base( "STANDARD" ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardOffset" /> class.
        /// </summary>
        internal StandardOffset( BaseTimeZoneOffset source ) : this() {
            // The base constructor has already set the component name to STANDARD; CopyFrom only
            // takes the data properties.
            CopyFrom( source );
        }
    }
}
