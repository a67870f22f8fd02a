using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Task
{
    /// <summary>
    /// Priorité de l'éxecution d'une tâche.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum TaskPriority : short
    {
        /// <summary>
        /// Priorité maximum.
        /// </summary>
        [Browsable(false)]
        VeryHigh = 1,
        /// <summary>
        /// Priorité plus haute qu'haute.
        /// </summary>
        Higher = 2,
        /// <summary>
        /// Priorité haute.
        /// </summary>
        High = 3,
        /// <summary>
        /// Priorité moyenne.
        /// </summary>
        Medium = 4,
        /// <summary>
        /// Priorité basse.
        /// </summary>
        Low = 5,
        /// <summary>
        /// Priorité plus basse que basse.
        /// </summary>
        Lower = 6,
        /// <summary>
        /// Priorité minimum.
        /// </summary>
        [Browsable(false)]
        VeryLow = 7
    }
}
