/*
 * Defines the scan colour depth, from black and white through grayscale to colour, serializable by
 * data contract and described by scanner resource keys.
 */
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Values rise 0, 1, 2 with colour richness; BlackAndWhite is the default of an unset field.
    /// </summary>
    [DataContract]
    [EnumDescription("DocumentManagement.Scanner")]
    public enum ScannerPixelType
    {
        /// <summary>
        /// Noir et Blanc
        /// </summary>
        [EnumMember]
        [EnumValueDescription("PixelType_BlackAndWhite", ResourcesSource.IWResources, 0)]
        BlackAndWhite = 0,

        /// <summary>
        /// Couleur grise
        /// </summary>
        [EnumMember]
        [EnumValueDescription("PixelType_Grayscale", ResourcesSource.IWResources, 1)]
        Grayscale = 1,

        /// <summary>
        /// Couleur
        /// </summary>
        [EnumMember]
        [EnumValueDescription("PixelType_Color", ResourcesSource.IWResources, 2)]
        Color = 2
    }
}
