using System;
using System.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// Associate a <see cref="PropertyChangedEventArgs"/> with an instance.
    /// </summary>
    internal interface IPropertyChangedEventManager
    {
        /// <summary>
        /// Add <paramref name="handler"/> as an <see cref="INotifyPropertyChanged.PropertyChanged"/> event listener of
        /// <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">The <see cref="INotifyPropertyChanged"/> instance that fires the notifications.</param>
        /// <param name="handler">The <see cref="EventHandler{PropertyChangedEventArgs}"/> that receives the notification.</param>
        /// <param name="propertyName">The property name associated to the instance.</param>
        void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName);

        /// <summary>
        /// Remove <paramref name="handler"/> as an <see cref="INotifyPropertyChanged.PropertyChanged"/> event listener of
        /// <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">The <see cref="INotifyPropertyChanged"/> instance that fires the notifications.</param>
        /// <param name="handler">The <see cref="EventHandler{PropertyChangedEventArgs}"/> that receives the notification.</param>
        /// <param name="propertyName">The property name associated to the instance.</param>
        void RemoveHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName);
    }
}
