/*
 * Data contract pairing an application's description with its setup information. The default
 * constructor leaves both null, and both properties are serialized as data members.
 */
using System.Runtime.Serialization;
using Lanlavik.Utilities;

namespace Lanlavik.Data.Deployment
{
    [DataContract]
    public class DeploymentProviderInfos
    {
        public DeploymentProviderInfos()
        {
        }

        [DataMember]
        public ApplicationDescription ApplicationInfos
        {
            get { return _applicationInfos; }
            set { _applicationInfos = value; }
        }

        private ApplicationDescription _applicationInfos;

        [DataMember]
        public SetupInfos SetupInfos
        {
            get { return _setupInfos; }
            set { _setupInfos = value; }
        }

        private SetupInfos _setupInfos;
    }
}
