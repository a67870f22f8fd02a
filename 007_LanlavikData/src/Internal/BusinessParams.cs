namespace Lanlavik.Data.Internal
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Used to store a list of parameters to show in the result of a business validation.</summary>
    [DataContract]
    [Serializable]
    public class BusinessParams
    {
        /// <summary>The list of parameters.</summary>
        [DataMember]
        private SerializableDictionary<string, object> _params;

        /// <summary>Gets or sets the <see cref="Object"/> with the specified parameter name.</summary>
        /// <param name="paramName">Name of the param.</param>
        public object this[string paramName]
        {
            get
            {
                // The dictionary is created lazily, so an instance with no parameters holds
                // nothing to serialize. Reading from it before any write gives null.
                if (this._params == null)
                {
                    return null;
                }

                // Once the dictionary exists, reading a name that was never set also gives
                // null.
                object value;
                return this._params.TryGetValue(paramName, out value) ? value : null;
            }

            set
            {
                if (this._params == null)
                {
                    this._params = new SerializableDictionary<string, object>();
                }

                this._params[paramName] = value;
            }
        }

        /// <summary>Gets the count.</summary>
        public int Count
        {
            get
            {
                // Returns zero before any parameter has been set, and does so without creating the
                // dictionary.
                if (this._params == null)
                {
                    return 0;
                }

                return this._params.Keys.Count;
            }
        }
    }
}
