/*
 * Chooses between archival PDF/A and regular PDF output for scans, serializable by data contract
 * and described through scanner resource keys.
 */
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// PDFA is zero, so an unset value means PDF/A.
    /// </summary>
    [DataContract]
    [EnumDescription("DocumentManagement.Scanner")]
    public enum ScannerPDFFormatType
    {
        /// <summary>
        /// Format PDF/A
        /// </summary>
        [EnumMember]
        [EnumValueDescription("PDFFormatType_PDFA", ResourcesSource.IWResources, 0)]
        PDFA = 0,

        /// <summary>
        /// Format PDF
        /// </summary>
        [EnumMember]
        [EnumValueDescription("PDFFormatType_RegularPDF", ResourcesSource.IWResources, 1)]
        RegularPDF = 1
    }
}
