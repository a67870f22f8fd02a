using System;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Types options de trace de donnees. 
    /// </summary>
    // ---------------------------------
	// ! ATTENTION ! Pas d'EnumValueDescriptionAttribute : constante interne.
	// ---------------------------------
    [Flags]
    public enum TraceDataOptions
    {
        /// <summary>
        /// Aucune trace de donnees
        /// </summary>
        None = 0,
        /// <summary>
        /// Afficher le contenu des champs parametres.
        /// </summary>
        ShowParametersContents = 0x01,
        /// <summary>
        /// Flag values must stay powers of two so options combine, e.g. 0x01 | 0x04 = 5.
        /// </summary>
        EditableAdapterFactory = 0x02,
        /// <summary>
        /// The next added option would take 0x08.
        /// </summary>
        RaisePropertyChanged = 0x04
    }
}
