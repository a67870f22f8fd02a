/*
 * Defines the output file format of a scan, PDF or TIF, serializable by data contract with
 * localized descriptions.
 */
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Explicit values 0 and 1 are repeated in each description attribute.
    /// </summary>
    [DataContract]
    [EnumDescription("DocumentManagement.Scanner")]
    public enum ScannerFileFormat
    {
        /// <summary>
        /// PDF
        /// </summary>
        [EnumMember]
        [EnumValueDescription("FileFormat_PDF", ResourcesSource.IWResources, 0)]
        PDF = 0,

        /// <summary>
        /// TIF
        /// </summary>
        [EnumMember]
        [EnumValueDescription("FileFormat_TIF", ResourcesSource.IWResources, 1)]
        TIF = 1
    }
}
