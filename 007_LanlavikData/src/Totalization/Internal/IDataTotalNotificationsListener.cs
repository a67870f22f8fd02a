using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Interface à implanter par une classe pour récupérer
    /// les notifications de modification d'un total.
    /// </summary>
    public interface IDataTotalNotificationsListener
    {
        /// <summary>
        /// Méthode de notification des modifications d'un total
        /// </summary>
        /// <param name="sender">Instance appellante de la méthode.</param>
        /// <param name="args">Arguments de la méthode.</param>
        void NotifyTotalChanged(DataTotalBase sender, TotalChangedEventArgs args);
    }
}
