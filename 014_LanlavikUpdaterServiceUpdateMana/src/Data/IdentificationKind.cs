/*
 * Identification norm of an application; data-contract serialization stores member names.
 */
using System.Runtime.Serialization;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    [DataContract]
    public enum IdentificationKind
    {
        [EnumMember]
        Norm2007 = 0,
        [EnumMember]
        Norm2013 = 1,
    }
}
