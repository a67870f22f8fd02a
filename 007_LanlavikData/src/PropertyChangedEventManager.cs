/*
 * Lets code listen to a source's PropertyChanged without the source keeping the listener alive.
 * AddHandler wraps each handler in a Subscription, which holds the handler's target only weakly
 * together with its MethodInfo. The Subscription's own method is hooked to the event, and the
 * Subscription is recorded in a per-source list kept in a ConditionalWeakTable, so that list lives
 * only as long as its source. RemoveHandler unhooks the first entry that matches. A Subscription
 * whose target has been collected unhooks itself the next time a matching event fires, and does
 * not call the handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Lanlavik.Data
{
    /// <summary>
    /// Abonnements faibles aux changements de propriétés d'une source : l'abonné n'est pas gardé
    /// en vie par la source. Les abonnements passent par un <see cref="IPropertyChangedEventManager"/>.
    /// </summary>
    internal static class PropertyChangedEventManager
    {
        /// <summary>
        /// One manager instance is shared by every caller in the process.
        /// </summary>
        private static readonly IPropertyChangedEventManager _current = new WeakPropertyChangedEventManager();

        public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            _current.AddHandler(source, handler, propertyName);
        }

        public static void RemoveHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            _current.RemoveHandler(source, handler, propertyName);
        }

        private sealed class WeakPropertyChangedEventManager : IPropertyChangedEventManager
        {
            private readonly ConditionalWeakTable<INotifyPropertyChanged, List<Subscription>> _subscriptions = new ConditionalWeakTable<INotifyPropertyChanged, List<Subscription>>();

            public void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
            {
                Requires.NotNull(source, "source");
                Requires.NotNull(handler, "handler");
                // The first AddHandler for a source creates its empty list. The table refers to
                // the source weakly, so it does not keep the source alive.
                List<Subscription> list = _subscriptions.GetOrCreateValue(source);
                var subscription = new Subscription(source, handler, propertyName);
                // The lock is the list itself, so subscriptions to different sources never wait
                // for each other.
                lock (list)
                {
                    list.Add(subscription);
                }
                // The source holds the Subscription strongly through this delegate. The
                // Subscription in turn holds the subscriber only through a weak reference.
                source.PropertyChanged += subscription.OnPropertyChanged;
            }

            public void RemoveHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
            {
                Requires.NotNull(source, "source");
                Requires.NotNull(handler, "handler");
                List<Subscription> list;
                // For a source that was never subscribed to, nothing happens.
                if (_subscriptions.TryGetValue(source, out list))
                {
                    lock (list)
                    {
                        // Only the first match is removed. Adding the same handler twice therefore
                        // takes two RemoveHandler calls to undo.
                        Subscription subscription = list.Find(s => s.Matches(handler, propertyName));
                        if (subscription != null)
                        {
                            list.Remove(subscription);
                            source.PropertyChanged -= subscription.OnPropertyChanged;
                        }
                    }
                }
            }
        }

        /// <summary>Un abonné tenu par une référence faible.</summary>
        private sealed class Subscription
        {
            private readonly WeakReference _source;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly string _propertyName;

            internal Subscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
            {
                _source = new WeakReference(source);
                // A static handler has no target, so no weak reference is made, and the method is
                // later invoked with a null instance.
                _target = handler.Target == null ? null : new WeakReference(handler.Target);
                _method = handler.Method;
                // Matches applies the same rule, so null and "" count as the same property name
                // when removing.
                _propertyName = propertyName ?? string.Empty;
            }

            internal bool Matches(EventHandler<PropertyChangedEventArgs> handler, string propertyName)
            {
                // No delegate is kept, so matching compares the method and the target's reference
                // identity instead of comparing delegates.
                return _method == handler.Method
                    && (_target == null ? handler.Target == null : ReferenceEquals(_target.Target, handler.Target))
                    && string.Equals(_propertyName, propertyName ?? string.Empty, StringComparison.Ordinal);
            }

            internal void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Une chaîne vide écoute toutes les propriétés.
                if (_propertyName.Length != 0 && !string.Equals(_propertyName, e.PropertyName, StringComparison.Ordinal))
                {
                    return;
                }
                // A null _target means a static handler. Only a weak reference that existed and
                // now yields null means the subscriber was collected.
                object target = _target == null ? null : _target.Target;
                if (_target != null && target == null)
                {
                    // L'abonné a disparu : l'abonnement est retiré de la source.
                    var source = _source.Target as INotifyPropertyChanged;
                    if (source != null)
                    {
                        source.PropertyChanged -= OnPropertyChanged;
                    }
                    return;
                }
                // The call goes through reflection on every event. An exception thrown by the
                // handler reaches the source wrapped in a TargetInvocationException.
                _method.Invoke(target, new[] { sender, e });
            }
        }
    }
}
