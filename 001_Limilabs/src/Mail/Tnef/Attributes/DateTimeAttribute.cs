/*
 * Reads a TNEF date attribute as a DateTime from six 16-bit little-endian words: year, month, day,
 * hour, minute, second.
 */
namespace Limilabs.Mail.Tnef.Attributes
{
    using System;

    internal class DateTimeAttribute : TnefAttribute
    {
        public DateTimeAttribute(TnefBlock block) : base(block)
        {
        }

        public DateTime GetDate()
        {
            int offset = 0;

            // Each argument is the low byte plus the high byte shifted left by 8, so bytes
            // 0x0C,0x00 give 12; only the first twelve bytes are read, and invalid fields make the
            // DateTime constructor throw.
            return new DateTime(
                this._block.Data[offset++] + (this._block.Data[offset++] << 8),
                this._block.Data[offset++] + (this._block.Data[offset++] << 8),
                this._block.Data[offset++] + (this._block.Data[offset++] << 8),
                this._block.Data[offset++] + (this._block.Data[offset++] << 8),
                this._block.Data[offset++] + (this._block.Data[offset++] << 8),
                this._block.Data[offset++] + (this._block.Data[offset] << 8));
        }

        public override string ToString()
        {
            return string.Format("Id={0}, {1}", Id, GetDate());
        }
    }
}
