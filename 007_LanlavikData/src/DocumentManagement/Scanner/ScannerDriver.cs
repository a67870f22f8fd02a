/*
 * Defines the scanner driver choice, serializable by data contract and described by scanner
 * resource keys.
 */
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Each description also passes the member's own numeric value as an extra argument.
    /// </summary>
    [DataContract]
    [EnumDescription("DocumentManagement.Scanner")]
    public enum ScannerDriver
    {
        /// <summary>
        /// Driver TWAIN
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Driver_TWAIN", ResourcesSource.IWResources, 0)]
        TWAIN = 0,

        /// <summary>
        /// Driver WIA
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Driver_WIA", ResourcesSource.IWResources, 1)]
        WIA = 1
    }
}
