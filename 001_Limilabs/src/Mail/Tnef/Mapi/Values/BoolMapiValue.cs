using System;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values {
    /// <summary>
    /// Represents true/false value.
    /// </summary>
    class BoolMapiValue : MapiValue {
        #region Properties

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public Boolean Value { get; private set; }

        #endregion

        #region Members

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void Read(BinaryReader reader) {
            // Any nonzero value, e.g. 1 or 0xFFFF, is true; only 0 is false.
            Value = Convert.ToBoolean(reader.ReadUInt16());
            // Only two of the four bytes hold the value; the other two are skipped so the next
            // read starts in place.
            reader.ReadBytes(2);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override String ToString() {
            return Value.ToString();
        }

        #endregion
    }
}
