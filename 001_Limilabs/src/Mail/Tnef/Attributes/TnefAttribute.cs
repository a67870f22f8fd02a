using System.Text;

namespace Limilabs.Mail.Tnef.Attributes
{
    /// <summary>
	/// A generic TNEF attribute. Based on specs http://msdn.microsoft.com/en-us/library/cc425498(v=exchg.80).aspx.
	/// </summary>
    class TnefAttribute
    {
        protected readonly TnefBlock _block;

        /// <summary>
		/// Gets the type ID of the attribute.
		/// </summary>
		public TnefAttributeId Id 
        {
            get { return _block.Id; }
        }

        public TnefAttribute(TnefBlock block)
        {
            _block = block;
        }

        /// <summary>
        /// Returns the block's own array, not a copy.
        /// </summary>
        public byte[] GetData()
        {
            return _block.Data;
        }

        public override string ToString()
        {
            return _block.ToString();
        }

        public string GetText(Encoding encoding)
        {
            return _block.GetText(encoding);
        }
    }
}
