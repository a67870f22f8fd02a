using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// How a weak event reaches its handlers.
    /// </summary>
    public enum RoutingStrategy
    {
        /// <summary>Every handler is called.</summary>
        Broadcast = 0,

        /// <summary>Only the first handler found is called.</summary>
        FirstSink = 1,
    }

    /// <summary>
    /// Keeps the handlers of weak events on behalf of an object: the object raising the event (the sender) gives
    /// its handlers for it.
    /// </summary>
    public interface IHandlersRepository
    {
        void AddHandler(WeakEvent weakEvent, Delegate handler);

        void RemoveHandler(WeakEvent weakEvent, Delegate handler);

        void GetHandlers(WeakEvent weakEvent, object sender, ref List<Delegate> result);
    }

    /// <summary>
    /// Arguments of a weak event.
    /// </summary>
    public class WeakEventArgs : EventArgs
    {
    }

    /// <summary>
    /// An event that does not keep its subscribers alive: a handler added to the event itself holds its target
    /// through a weak reference, and a sender that is an IHandlersRepository adds the handlers it keeps. Each weak
    /// event has its own Index, the key of its handlers in a repository.
    /// </summary>
    public class WeakEvent
    {
        private static int _lastIndex;
        private readonly List<WeakHandler> _handlers = new List<WeakHandler>();

        public WeakEvent()
            : this(RoutingStrategy.Broadcast)
        {
        }

        public WeakEvent(RoutingStrategy routingStrategy)
        {
            RoutingStrategy = routingStrategy;
            Index = Interlocked.Increment(ref _lastIndex);
        }

        public int Index { get; private set; }

        public RoutingStrategy RoutingStrategy { get; private set; }

        /// <summary>
        /// The object whose event this is.
        /// </summary>
        public object Owner { get; set; }

        public void AddHandler(Delegate handler)
        {
            Requires.NotNull(handler, nameof(handler));
            lock (_handlers)
            {
                _handlers.Add(new WeakHandler(handler));
            }
        }

        public void RemoveHandler(Delegate handler)
        {
            Requires.NotNull(handler, nameof(handler));
            lock (_handlers)
            {
                int index = _handlers.FindIndex(h => h.Matches(handler));
                if (index >= 0)
                {
                    _handlers.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// The living handlers of the event itself, then those the sender keeps.
        /// </summary>
        public List<Delegate> GetHandlers(object sender)
        {
            var result = new List<Delegate>();
            lock (_handlers)
            {
                _handlers.RemoveAll(h => !h.IsAlive);
                foreach (WeakHandler handler in _handlers)
                {
                    Delegate living = handler.ToDelegate();
                    if (living != null)
                    {
                        result.Add(living);
                    }
                }
            }

            (sender as IHandlersRepository)?.GetHandlers(this, sender, ref result);
            return result;
        }

        protected void InvokeHandlers(object sender, EventArgs e)
        {
            foreach (Delegate handler in GetHandlers(sender))
            {
                handler.DynamicInvoke(sender, e);
                if (RoutingStrategy == RoutingStrategy.FirstSink)
                {
                    break;
                }
            }
        }

        private sealed class WeakHandler
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            internal WeakHandler(Delegate handler)
            {
                _target = handler.Target != null ? new WeakReference(handler.Target) : null;
                _method = handler.Method;
                _delegateType = handler.GetType();
            }

            internal bool IsAlive
            {
                get { return _target == null || _target.IsAlive; }
            }

            internal bool Matches(Delegate handler)
            {
                return _method == handler.Method && (_target == null ? handler.Target == null : ReferenceEquals(_target.Target, handler.Target));
            }

            internal Delegate ToDelegate()
            {
                if (_target == null)
                {
                    return Delegate.CreateDelegate(_delegateType, _method);
                }

                object target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }

    /// <summary>
    /// A weak event whose handlers take TArgs.
    /// </summary>
    public class WeakEvent<TArgs> : WeakEvent
        where TArgs : EventArgs
    {
        public WeakEvent()
        {
        }

        public WeakEvent(RoutingStrategy routingStrategy)
            : base(routingStrategy)
        {
        }

        public void Invoke(object sender, TArgs e)
        {
            InvokeHandlers(sender, e);
        }
    }

    /// <summary>
    /// Adds and removes handlers of a weak event kept in a field, creating the event on the first handler.
    /// </summary>
    public static class WeakEventHelper
    {
        public static void Add<TEvent, TArgs>(ref TEvent weakEvent, EventHandler<TArgs> handler)
            where TEvent : WeakEvent<TArgs>, new()
            where TArgs : EventArgs
        {
            if (handler == null)
            {
                return;
            }

            if (weakEvent == null)
            {
                weakEvent = new TEvent();
            }

            weakEvent.AddHandler(handler);
        }

        public static void Remove<TEvent, TArgs>(ref TEvent weakEvent, EventHandler<TArgs> handler)
            where TEvent : WeakEvent<TArgs>, new()
            where TArgs : EventArgs
        {
            if (handler != null && weakEvent != null)
            {
                weakEvent.RemoveHandler(handler);
            }
        }
    }
}
