/*
 * Turns null into null; any other string goes through int.Parse.
 */
namespace Limilabs.Infrastructure {
    internal class NullableInt {
        public static int? Parse( string s ) {
            if ( s == null ) {
                return null;
            }

            return int.Parse( s );
        }
    }
}
