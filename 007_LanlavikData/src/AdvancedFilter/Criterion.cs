using System;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    ///Enumeration des critères de recherche dans un filtre avancé
    /// </summary>
    [DataContract]
    [EnumDescription("AdvancedFilter.AdvancedFilter")]
    [Flags]
    public enum Criterion
    {
        /// <summary>
        /// Egal à...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Equal", ResourcesSource.IWResources)]
        Equal = 0x01,
        /// <summary>
        /// Différent de...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("NotEqual", ResourcesSource.IWResources)]
        NotEqual = 0x02,
        /// <summary>
        /// Contient
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Contain", ResourcesSource.IWResources)]
        Contain = 0x04,
        /// <summary>
        /// Ne contient pas
        /// </summary>
        [EnumMember]
        [EnumValueDescription("NotContain", ResourcesSource.IWResources)]
        NotContain = 0x08,
        /// <summary>
        /// Commence par...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("StartWith", ResourcesSource.IWResources)]
        StartWith = 0x10,
        /// <summary>
        /// Se termine par...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("EndWith", ResourcesSource.IWResources)]
        EndWith = 0x20,
        /// <summary>
        /// Supérieur à...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("GreaterThan", ResourcesSource.IWResources)]
        GreaterThan = 0x40,
        /// <summary>
        /// Supérieur ou égal à...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("GreaterThanOrEqual", ResourcesSource.IWResources)]
        GreaterThanOrEqual = 0x80,
        /// <summary>
        /// Inférieur à...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("LessThan", ResourcesSource.IWResources)]
        LessThan = 0x100,
        /// <summary>
        /// Inférieur ou égal à...
        /// </summary>
        [EnumMember]
        [EnumValueDescription("LessThanOrEqual", ResourcesSource.IWResources)]
        LessThanOrEqual = 0x200,
        /// <summary>
        /// Est vide
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Empty", ResourcesSource.IWResources)]
        Empty = 0x400,
        /// <summary>
        /// N'est pas vide
        /// </summary>
        [EnumMember]
        [EnumValueDescription("NotEmpty", ResourcesSource.IWResources)]
        NotEmpty = 0x800,
        /// <summary>
        /// Appartient à
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Belong", ResourcesSource.IWResources)]
        Belong = 0x1000,
        /// <summary>
        /// N'appartient pas à
        /// </summary>
        [EnumMember]
        [EnumValueDescription("NotBelong", ResourcesSource.IWResources)]
        NotBelong = 0x2000,
    }
}
