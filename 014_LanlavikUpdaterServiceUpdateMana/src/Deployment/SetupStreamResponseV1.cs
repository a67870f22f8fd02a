using System.IO;
using System.ServiceModel;
using Lanlavik.Data;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// Request of a package by stream: the description of the package wanted.
    /// </summary>
    [MessageContract]
    public class GetSetupParametersV1
    {
        [MessageBodyMember]
        public SetupDescriptionV1 Infos { get; set; }
    }

    /// <summary>
    /// A package streamed to the client with its checksum and size.
    /// </summary>
    [MessageContract]
    public class SetupStreamResponseV1
    {
        [MessageHeader]
        public SimpleBusinessResult BusinessResult { get; set; }

        [MessageHeader]
        public string Checksum { get; set; }

        [MessageHeader]
        public long Size { get; set; }

        [MessageBodyMember]
        public Stream Stream { get; set; }
    }
}
