using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.ServiceModel
{
    ///<summary> 
    /// Create request structure for NavisionCaller
    /// </summary>
    internal static class SingleChannelCallerFactory
    {
        /// <summary>
        /// Create a request with a serialized context properties.
        /// </summary>
        /// <param name="methodName">Name of method</param>
        /// <param name="parameters">Parameters of the method</param>
        /// <param name="serializedContextProperties">The serialized context properties.</param>
        /// <returns></returns>
        internal static SingleChannelCallRequest CreateRequest(Type contractName, string methodName, IEnumerable<SingleChannelCallParameter> parameters, string serializedContextProperties = "")
        {
            // The request stores only contractName.FullName, and its constructor throws
            // ArgumentNullException when the type is null.
            var request = new SingleChannelCallRequest(contractName, methodName, parameters);
            // The default of "" means a request built without context carries an empty string, not
            // null.
            request.ContextProperties = serializedContextProperties;
            return request;
        }

        /// <summary>
        /// Create response with ref parameters
        /// </summary>
        /// <param name="response">The method execution result</param>
        /// <param name="refParameters">Ref parameters</param>
        /// <param name="refParameterTypes">Ref parameters types</param>
        /// <returns>Response</returns>
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength", Justification = "pas besoin")]
        internal static SingleChannelCallResponse CreateResponse(object response, List<object> refParameters, List<Type> refParameterTypes)
        {
            // refParameterTypes must have at least as many entries as refParameters; extra types
            // are ignored and a shorter list throws ArgumentOutOfRangeException.
            var callParameters = new SingleChannelCallParameter[refParameters.Count];
            for (var refParametersIndex = 0; refParametersIndex < refParameters.Count; refParametersIndex++)
            {
                // Each ref value is paired with the type at the same index, so both lists must
                // share one order.
                callParameters[refParametersIndex] = new SingleChannelCallParameter(refParameters[refParametersIndex], refParameterTypes[refParametersIndex]);
            }
            return new SingleChannelCallResponse(response, callParameters);
        }
    }
}
