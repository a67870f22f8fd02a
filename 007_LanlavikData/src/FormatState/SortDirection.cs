using Lanlavik.Resources;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Sens des tri de la grille.
    /// </summary>
    [EnumDescription("Controls")]
    public enum SortDirection
    {
        /// <summary>
        /// Tri ascendant (A à Z ; 1 à 9).
        /// </summary>
        [EnumValueDescription("SortDirectionAscending", ResourcesSource.IWResources)]
        Ascending = 0,
        /// <summary>
        /// Tri descendant (Z à A ; 9 à 1).
        /// </summary>
        [EnumValueDescription("SortDirectionDescending", ResourcesSource.IWResources)]
        Descending = 1,
    }
}
