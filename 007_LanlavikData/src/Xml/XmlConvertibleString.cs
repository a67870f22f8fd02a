/*
 * Wraps a string so that IConvertible conversions read it with XML Schema rules through XmlConvert
 * rather than culture rules. No member uses its format provider, so results do not depend on the
 * current culture. Text that cannot be converted raises the exception of the XmlConvert or Convert
 * call.
 */
using System;
using System.Xml;

namespace Lanlavik.Data.Xml
{
    class XmlConvertibleString : IConvertible
    {
        private readonly String _internalValue;

        public XmlConvertibleString(String value)
        {
            _internalValue = value;
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.String;
        }

        /// <summary>
        /// XmlConvert accepts true, false, 1 and 0 here, so "1" converts to true.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            return XmlConvert.ToBoolean(_internalValue);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return XmlConvert.ToByte(_internalValue);
        }

        public char ToChar(IFormatProvider provider)
        {
            return XmlConvert.ToChar(_internalValue);
        }

        /// <summary>
        /// Unspecified mode returns the parsed date and time without converting it to local or UTC
        /// time.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            return XmlConvert.ToDateTime(_internalValue, XmlDateTimeSerializationMode.Unspecified);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return XmlConvert.ToDecimal(_internalValue);
        }

        /// <summary>
        /// The XML form is used, so the dot is always the decimal separator: "1.5" gives 1.5 even
        /// under a culture that writes 1,5.
        /// </summary>
        public double ToDouble(IFormatProvider provider)
        {
            return XmlConvert.ToDouble(_internalValue);
        }

        public Int16 ToInt16(IFormatProvider provider)
        {
            return XmlConvert.ToInt16(_internalValue);
        }

        public Int32 ToInt32(IFormatProvider provider)
        {
            return XmlConvert.ToInt32(_internalValue);
        }

        public Int64 ToInt64(IFormatProvider provider)
        {
            return XmlConvert.ToInt64(_internalValue);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return XmlConvert.ToSByte(_internalValue);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return XmlConvert.ToSingle(_internalValue);
        }

        /// <summary>
        /// Returns the wrapped text unchanged, including null, since the constructor does not check
        /// it.
        /// </summary>
        public String ToString(IFormatProvider provider)
        {
            return _internalValue;
        }

        public Object ToType(Type conversionType, IFormatProvider provider)
        {
            // Guid and byte arrays are handled here because Convert.ChangeType has no string path
            // to them; byte arrays are read from base64 text.
            if (conversionType == typeof(Guid))
            {
                return XmlConvert.ToGuid(_internalValue);
            }
            else if (conversionType == typeof(Byte[]))
            {
                return Convert.FromBase64String(_internalValue);
            }
            else
            {
                return Convert.ChangeType(_internalValue, conversionType, null);
            }
        }

        public UInt16 ToUInt16(IFormatProvider provider)
        {
            return XmlConvert.ToUInt16(_internalValue);
        }

        public UInt32 ToUInt32(IFormatProvider provider)
        {
            return XmlConvert.ToUInt32(_internalValue);
        }

        public UInt64 ToUInt64(IFormatProvider provider)
        {
            return XmlConvert.ToUInt64(_internalValue);
        }
    }
}
