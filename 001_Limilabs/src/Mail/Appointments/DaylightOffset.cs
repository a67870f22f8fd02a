using System;

namespace Limilabs.Mail.Appointments {
    /// <summary>
    /// Represents "DaylightOffset" element in iCalendar.
    /// </summary>
    [Serializable]
    public class DaylightOffset : BaseTimeZoneOffset {
        /// <summary>
        /// Initializes a new instance of the <see cref="DaylightOffset" /> class.
        /// </summary>
        public DaylightOffset() : base( "DAYLIGHT" ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DaylightOffset" /> class.
        /// </summary>
        internal DaylightOffset( BaseTimeZoneOffset source ) : this() {
            // The base constructor has already set the component name to DAYLIGHT; CopyFrom only
            // takes the data properties.
            CopyFrom( source );
        }
    }
}
