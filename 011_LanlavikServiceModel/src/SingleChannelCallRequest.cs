/*
 * Describes one remote operation call as a data contract: the contract's full type name, the
 * method name, the parameter sequence and the client context properties already serialized to a
 * string. SingleChannelCallerFactory.CreateRequest builds it and sets ContextProperties, then
 * SingleChannelCaller serializes it for the caller. Equality is by value, through one shared
 * Compare used by Equals, == and !=.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel
{
    ///<summary>
    /// Represents a request to a remote service.
    ///</summary>
    [DataContract]
    public class SingleChannelCallRequest
    {
        private string _contractTypeName;
        private string _methodName;
        private IEnumerable<SingleChannelCallParameter> _parameters;
        private string _contextProperties;

        /// <summary>
        /// Only contractType is checked; methodName and parameters may be null, and only the type's
        /// full name is kept, not the Type itself.
        /// </summary>
        public SingleChannelCallRequest(Type contractType, string methodName, IEnumerable<SingleChannelCallParameter> parameters)
        {
            if (contractType == null)
            {
                throw new ArgumentNullException("contractType");
            }
            _contractTypeName = contractType.FullName;
            _methodName = methodName;
            _parameters = parameters;
        }

        [DataMember]
        public string ContractTypeName
        {
            get
            {
                return _contractTypeName;
            }
            // The private setter lets the data contract serializer restore the value when a
            // request is deserialized.
            private set
            {
                _contractTypeName = value;
            }
        }

        [DataMember]
        public string MethodName
        {
            get
            {
                return _methodName;
            }
            private set
            {
                _methodName = value;
            }
        }

        [DataMember]
        public IEnumerable<SingleChannelCallParameter> Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }

        /// <summary>
        /// The count is computed from the current Parameters each time by enumerating them, so a
        /// null Parameters makes the getter throw; values passed to the internal setter are
        /// discarded.
        /// </summary>
        [DataMember]
        /// <summary>
        /// Gets or sets the parameters count.
        /// </summary>
        /// <value>
        /// The parameters count.
        /// </value>
        public int ParametersCount
        {
            get
            {
                return _parameters.Count();
            }
            internal set
            {

            }
        }

        [DataMember]
        public string ContextProperties
        {
            get { return _contextProperties; }
            set { _contextProperties = value; }
        }

        /// <summary>
        /// Compares this instance with another.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Compare(this, obj);
        }

        /// <summary>
        /// Gets the hash code of this instance.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(SingleChannelCallRequest obj1, SingleChannelCallRequest obj2)
        {
            return Compare(obj1, obj2);
        }

        public static bool operator !=(SingleChannelCallRequest obj1, SingleChannelCallRequest obj2)
        {
            return !Compare(obj1, obj2);
        }

        /// <summary>
        /// A null first argument equals only a null second one; a request compared with null or
        /// with an object of any other type is unequal.
        /// </summary>
        private static bool Compare(object obj1, object obj2)
        {
            if (obj1 == null)
            {
                return obj2 == null;
            }

            var isObject1 = (obj1 is SingleChannelCallRequest);
            var isObject2 = (obj2 is SingleChannelCallRequest);

            if (isObject1 ^ isObject2)
                return false;

            var object1 = (SingleChannelCallRequest)obj1;
            var object2 = (SingleChannelCallRequest)obj2;

            var compareTypeName = (string.Equals(object1.ContractTypeName, object2.ContractTypeName, StringComparison.Ordinal));
            var compareMethodName = (string.Equals(object1.MethodName, object2.MethodName, StringComparison.Ordinal));

            // Parameters match when both are null, or when both have the same count and every item
            // of the first is found in the second through SingleChannelCallParameter equality
            // (Value and Modifier); order does not matter, so [a, b] and [b, a] compare equal.
            var compareParameters = (object1.Parameters == null && object2.Parameters == null)
                || (object1.Parameters != null && object2.Parameters != null && object1.Parameters.Count() == object2.Parameters.Count());
            if (compareParameters && object1.Parameters != null)
            {
                foreach (var item in object1.Parameters)
                    if (!object2.Parameters.Contains(item))
                        compareParameters = false;
            }
            // ContractTypeName, MethodName and ContextProperties compare ordinally, so letter case
            // counts.
            var compareProperties = string.Equals(object1.ContextProperties, object2.ContextProperties, StringComparison.Ordinal);

            var areEquals = compareTypeName && compareMethodName && compareParameters && compareProperties;
            return areEquals;
        }
    }
}
