using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Totalization
{
    /// <summary>
    /// Describes the routed event fired in response to the TotalChanged event. 
    /// </summary>
    /// <param name="sender">The object that fired the delegate.</param>
    /// <param name="e">A <see cref="TotalChangedEventArgs"/> that holds information about the event.</param>
    public delegate void TotalChangedEventHandler(object sender, TotalChangedEventArgs e);
}
