using System;
using System.Diagnostics;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Appointments {
    /// <summary>
    /// Day of the week (local timezone assumed).
    /// </summary>
    [Serializable]
    [DebuggerDisplay( "Name = {Name};" )]
    public class Weekday {
        /// <summary>
        /// Allows to specify the N-th occurrence of a specific day within the yearly/monthly annual.
        /// For example, 1st Monday of the month, last Sunday of the year, etc.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Gets the name like SU, MO, TU.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Weekday"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        internal Weekday( string name ) : this( 0, name ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Weekday"/> class.
        /// </summary>
        public Weekday( int offset, Weekday day ) : this( offset, day.Name ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Weekday"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        internal Weekday( int offset, string name ) {
            // Name is required; the offset is not range-checked.
            Argument.IsNotNull( name, "name" );

            Offset = offset;
            Name = name;
        }

        /// <summary>
        /// Supported values: <code>SU, MO, TU, WE, TH, FR, SA</code>
        /// or <code>1SU</code>, <code>-2MO</code>, etc.
        /// </summary>
        internal static Weekday Parse( string s ) {
            // Splits a leading signed number from the day code, e.g. " -2mo" gives Offset -2 and
            // Name "MO".
            s = s.ToUpper().Trim();

            int indexOfLetter = 0;

            for ( int index = 0; index < s.Length; index++ ) {
                if ( char.IsLetter( s[index] ) ) {
                    indexOfLetter = index;
                    break;
                }
            }

            // A letter at index 0 means there is no numeric prefix. An all-digit string also
            // leaves the index at 0 and falls through to the single-name constructor.
            if ( indexOfLetter > 0 ) {
                int offset = int.Parse( s.Substring( 0, indexOfLetter ) );
                return new Weekday( offset, s.Substring( indexOfLetter ) );
            }

            return new Weekday( s );
        }

        internal string Render() {
            // Offset 0 (no occurrence given) is rendered as the bare name, so "SU" renders as "SU",
            // 1 as "1SU" and -1 as "-1SU".
            if ( Offset == 0 )
                return Name;

            return Offset + Name;
        }

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        public bool Equals( Weekday other ) {
            if ( ReferenceEquals( null, other ) )
                return false;
            // Names are compared without regard to case, to match GetHashCode, which lowercases
            // the name.
            return Offset == other.Offset && string.Equals( Name, other.Name, StringComparison.OrdinalIgnoreCase );
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        public override bool Equals( object obj ) {
            if ( ReferenceEquals( null, obj ) )
                return false;
            if ( ReferenceEquals( this, obj ) )
                return true;
            // The exact type is required, so an instance of a derived type is never equal to a
            // Weekday.
            if ( obj.GetType() != typeof( Weekday ) )
                return false;
            return Equals( (Weekday)obj );
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode() {
            // Example: Offset -1 with Name "SU" gives -1 + 27 * hash("su").
            return Offset.GetHashCode() + 27 * Name.ToLower().GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString() {
            return Render();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        public static bool operator ==( Weekday left, Weekday right ) {
            // Equals(object, object) handles nulls and then calls the virtual Equals, so two nulls
            // compare equal.
            return Equals( left, right );
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        public static bool operator !=( Weekday left, Weekday right ) {
            return !Equals( left, right );
        }

        /// <summary>
        /// Specifies a weekly event on each Sunday occurring during Daylight Saving Time (DST). 
        /// </summary>
        public static Weekday Sunday = new Weekday( "SU" );

        /// <summary>
        /// Specifies a weekly event on each Monday occurring during DST. DST is defined per the region setting of the system.
        /// </summary>
        public static Weekday Monday = new Weekday( "MO" );

        /// <summary>
        /// Specifies a weekly event on each Tuesday occurring during DST. DST is defined per the region setting of the system.
        /// </summary>
        public static Weekday Tuesday = new Weekday( "TU" );

        /// <summary>
        /// Specifies a weekly event on each Wednesday occurring during DST. DST is defined per the region setting of the system.
        /// </summary>
        public static Weekday Wednesday = new Weekday( "WE" );

        /// <summary>
        /// Specifies a weekly event on each Thursday occurring during DST. DST is defined per the region setting of the system.
        /// </summary>
        public static Weekday Thursday = new Weekday( "TH" );

        /// <summary>
        /// Specifies a weekly event on each Friday occurring during DST. DST is defined per the region setting of the system.
        /// </summary>
        public static Weekday Friday = new Weekday( "FR" );

        /// <summary>
        /// Specifies a weekly event on each Saturday occurring during DST. DST is defined per the region setting of the system.
        /// </summary>
        public static Weekday Saturday = new Weekday( "SA" );

        /// <summary>
        /// Specifies a yearly event occurred on the last Sunday given year.
        /// </summary>
        public static Weekday LastSunday = new Weekday( -1, Sunday );

        /// <summary>
        /// Specifies a yearly event occurred on the last Monday given year.
        /// </summary>
        public static Weekday LastMonday = new Weekday( -1, Monday );

        /// <summary>
        /// Specifies a yearly event occurred on the last Tuesday given year.
        /// </summary>
        public static Weekday LastTuesday = new Weekday( -1, Tuesday );

        /// <summary>
        /// Specifies a yearly event occurred on the last Wednesday given year.
        /// </summary>
        public static Weekday LastWednesday = new Weekday( -1, Wednesday );

        /// <summary>
        /// Specifies a yearly event occurred on the last Thursday given year.
        /// </summary>
        public static Weekday LastThursday = new Weekday( -1, Thursday );

        /// <summary>
        /// Specifies a yearly event occurred on the last Friday given year.
        /// </summary>
        public static Weekday LastFriday = new Weekday( -1, Friday );

        /// <summary>
        /// Specifies a yearly event occurred on the last Saturday given year.
        /// </summary>
        public static Weekday LastSaturday = new Weekday( -1, Saturday );
    }
}
