using System;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values {
    /// <summary>
    /// Represents integer value.
    /// </summary>
    class LongMapiValue : MapiValue {
        #region Properties

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public Int32 Value { get; private set; }

        #endregion

        #region Members

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void Read (BinaryReader reader) {
            // Takes the whole four-byte field, so no padding is skipped. Read as signed:
            // 0xFFFFFFFF becomes -1.
            Value = reader.ReadInt32();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override String ToString() {
            // Formats with the current culture, so the negative sign may vary.
            return Value.ToString();
        }

        #endregion
    }
}
