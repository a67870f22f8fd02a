using System;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    ///     Response from a remote service
    /// </summary>
    [DataContract]
    public class SingleChannelCallResponse
    {
        private object _response;
        private SingleChannelCallParameter[] _refParameters;

        public SingleChannelCallResponse(object response, SingleChannelCallParameter[] refParameters)
        {
            // The array is kept as given, not copied.
            _response = response;
            _refParameters = refParameters;
        }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        /// 
        /// <remarks>
        /// It is set by <see cref="NavisionCaller"/> before <see cref="SerializedResponse"/>.
        /// </remarks>
        public object Response
        {
            get
            {
                return _response;
            }
            set
            {
                _response = value;
            }
        }

        /// <summary>
        /// Gets or sets the serialized response.
        /// </summary>
        /// 
        /// <remarks>
        /// It is set by <see cref="NavisionCaller.Call"/> after <see cref="Response"/>.
        /// </remarks>
        #region DataContract is using native type serialization (as string)
        [DataMember]
        public string SerializedResponse { get; set; }
        #endregion // DataContract

        /// <summary>
        /// Gets or sets the assembly qualified name of the response.
        /// </summary>
        [DataMember]
        public string ResponseTypeAssemblyQualifiedName { get; set; }

        /// <summary>
        /// Gets or sets the be references parameters.
        /// </summary>
        [DataMember]
        public SingleChannelCallParameter[] RefParameters
        {
            get
            {
                return _refParameters;
            }
            set
            {
                _refParameters = value;
            }
        }

        /// <summary>
        /// Gets or sets the references parameters count.
        /// </summary>
        /// <value>
        /// The references parameters count.
        /// </value>
        [DataMember]
        public int RefParametersCount 
        {
            get
            {
                // Throws ArgumentNullException when RefParameters is null. The count is derived
                // from the array; the empty setter lets a serializer assign it without effect.
                return _refParameters.Count();
            }
            internal set
            {

            }
        }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// 
        /// <remarks>
        /// It is set by <see cref="NavisionCaller.Call"/>.
        /// </remarks>
        [DataMember]
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        [DataMember]
        public ExceptionDetail Exception { get; set; }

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

        public static bool operator == (SingleChannelCallResponse obj1, SingleChannelCallResponse obj2)
        {
            return Compare(obj1, obj2);
        }

        public static bool operator != (SingleChannelCallResponse obj1, SingleChannelCallResponse obj2)
        {
            return !Compare(obj1, obj2);
        }

        private static bool Compare(object obj1, object obj2)
        {
            if (obj1 == null)
            {
                return obj2 == null;
            }

            var isObject1 = (obj1 is SingleChannelCallResponse);
            var isObject2 = (obj2 is SingleChannelCallResponse);

            if (isObject1 ^ isObject2)
                return false;

            var object1 = (SingleChannelCallResponse)obj1;
            var object2 = (SingleChannelCallResponse)obj2;

            // Response and Exception use reference equality through the == operator on object, not
            // Equals, so structurally equal payloads compare unequal.
            var compareResponse = (object1.Response == object2.Response);
            var compareError = (String.Equals(object1.Error, object2.Error, StringComparison.Ordinal));
            var compareException = (object1.Exception == object2.Exception);

            // Ref parameters match when both are null, or when both have the same count and every
            // item of the first is found in the second.
            var compareRefParameters = (object1.RefParameters == null && object2.RefParameters == null)
                || (object1.RefParameters != null && object2.RefParameters != null && object1.RefParameters.Count() == object2.RefParameters.Count());
            if (compareRefParameters && object1.RefParameters != null)
            {
                // Membership is checked in one direction only, so with duplicates {a,a} equals
                // {a,b}. Order is not considered.
                foreach (var item in object1.RefParameters)
                    if (!object2.RefParameters.Contains(item))
                        compareRefParameters = false;
            }

            var areEquals = compareResponse && compareError && compareException && compareRefParameters;
            return areEquals;
        }
    }
}
