using System.Runtime.Serialization;


namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// The type of configuration, mostly aims old migration or configuration-loading facilities.
    /// </summary>
    [DataContract]
    public enum ConfigurationType
    {
        /// <summary>
        /// EnumMember names are part of the data contract. Renaming them breaks deserialization of
        /// existing values.
        /// </summary>
        [EnumMember]
        Local,
        [EnumMember]
        Reseau,
        [EnumMember]
        FAH,
        [EnumMember]
        StandardMwc,
        [EnumMember]
        GlobalConfigurationNamespace
    }
}
