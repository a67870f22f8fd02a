using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Object that contains Achain context, business violations and typed data.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BusinessResult<T> : BusinessResult
    {
        /// <summary>
        /// Carries the operation's return value next to its violations; it is kept whether or not
        /// IsSuccess is true.
        /// </summary>
        private T _value;
        /// <summary>
        /// The return type of the method associated to this business result.
        /// </summary>
        [DataMember]
        public T Value
        {
            get { return this._value; }
            set { this._value = value; }
        }
    }
}
