/*
 * Empty message contract used as the base for streamed call parameters.
 */
using System.ServiceModel;

namespace Lanlavik.ServiceModel.Streaming
{
    [MessageContract]
    public class ParametersBase
    {
    }
}
