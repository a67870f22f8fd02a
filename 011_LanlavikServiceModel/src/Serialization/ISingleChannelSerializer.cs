/*
 * Converts single-channel call requests and responses to and from strings. It also converts
 * context properties between a string and a string-keyed object dictionary. The methods come in
 * serialize and deserialize pairs.
 */
using System.Collections.Generic;

namespace Lanlavik.ServiceModel.Serialization
{
    public interface ISingleChannelSerializer
    {
        #region General

        string SerializeRequest(SingleChannelCallRequest request);

        SingleChannelCallRequest DeserializeRequest(string request);

        string SerializeResponse(SingleChannelCallResponse response);

        SingleChannelCallResponse DeserializeResponse(string response);

        #endregion

        #region Context

        Dictionary<string, object> DeserializeContextProperties(string properties);

        string SerializeContextProperties(Dictionary<string, object> properties);
        #endregion
    }
}
