/*
 * Raises INotifyPropertyChanged notifications either at once or through a per-thread batch. In the
 * batched path, the first RaisePropertyChanged on a thread becomes the root. It records the name
 * and follows RaiseDependOn, where overrides may raise more names that are only queued per object.
 * When that chain returns, the root raises every queued name and calls the root-completion hook. A
 * per-instance set of names being raised blocks re-entrant raises of the same name, and a disable
 * counter suppresses raising while it is non-zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Lanlavik.Data.Internal;
using Lanlavik.Data.MetaData;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// <para>An extension of NotifyPropertyChanged.</para>
    /// <para>The default implementation for http://msdn.microsoft.com/msdnmag/issues/07/12/NETNotK/</para>
    /// </summary>
    [Serializable]
    public abstract class BindableObjectBase
        : IBindableObjectBaseInternal, INotifyPropertyChanged
    {
        #region members

        /// <summary>
        /// Format for the property-check message: {0} is the property name, {1} the full name of
        /// the runtime type.
        /// </summary>
        private const string ERROR_MSG = "{0} is not a public property of {1}";

        /// <summary>
        /// Nesting counter of DisableRaisePropertyChanged calls; raising is allowed only at zero,
        /// so after two disables and one enable it is 1 and notifications stay suppressed.
        /// </summary>
        private int _disableRaiseProperty;
        /// <summary>
        /// Names of this instance whose PropertyChanged handlers are running right now; a name here
        /// is skipped by both RaisePropertiesChanged and the deferred path, which stops a handler
        /// from re-raising the property it is handling.
        /// </summary>
        private readonly HashSet<string> _propertiesRaisePropertyChanged = new HashSet<string>();
        /// <summary>
        /// Static per thread and shared by all instances on that thread. It holds pending names per
        /// object during one root notification and is null or empty when no batch is open.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<BindableObjectBase, HashSet<string>> _propertiesRaisePropertyChangedWaiting;

        #endregion members
        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        protected BindableObjectBase()
        {
        }

        #endregion constructors
        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Count of instances
        /// </summary>
        public static int InstancesCount
        {
            get { return -100000; }
        }

        /// <summary>
        /// PropertyChanged event is raised if CanRaisePropertyChanged is true and PropertyChanged is not null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region public void AllRaisesForPropertiesChangedAndDependOnRealizedForRootProperty()
        /// <summary>
        /// Hook called on the root object once its batch ends, both after queued names were raised
        /// and when the batch was dropped because the root name could not be raised; it does
        /// nothing by default.
        /// </summary>
        internal virtual void AllRaisesForPropertiesChangedAndDependOnRealizedForRootProperty()
        {
        }

        #endregion
        #region CanRaiseProperty
        [NotifyPropertyChangedOptions(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual bool CanRaiseProperty
        {
            get
            {
                return _disableRaiseProperty == 0;
            }
        }

        #endregion
        #region RaiseProperty and DependOn
        #region private PropertyChangedEventArgs GetPropertyChangedEventArgs(string propertyName)
        private static readonly Dictionary<string, PropertyChangedEventArgs> _propertyChangedEventArgsCache = new Dictionary<string, PropertyChangedEventArgs>();
        private static readonly object _syncLock = new object();
        #region static (performance) PropertyChangedEventArgs GetPropertyChangedEventArgs(string propertyName)
        /// <summary>
        /// Returns one shared args instance per name from a cache common to all threads, hence the
        /// lock; the args carry only the name, so one instance serves every raise of it. Throws for
        /// a null or empty name, and nothing in this class removes cache entries.
        /// </summary>
        private static PropertyChangedEventArgs GetPropertyChangedEventArgs(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("propertyName cannot be null or empty.");
            }

            PropertyChangedEventArgs args;

            lock (_syncLock)
            {
                if (!_propertyChangedEventArgsCache.TryGetValue(propertyName, out args))
                {
                    _propertyChangedEventArgsCache.Add(propertyName, args = new PropertyChangedEventArgs(propertyName));
                }
            }

            return args;
        }

        #endregion
        #endregion

        internal static bool IsWaitingRaisesPropertyChangedCollectionEmpty
        {
            get
            {
                // True when the current thread has no batch open: the dictionary is null or holds
                // no object.
                return _propertiesRaisePropertyChangedWaiting == null || _propertiesRaisePropertyChangedWaiting.IsEmpty();
            }
        }

        internal virtual bool IsThereAnyPropertyChangedNotificationsOnStandby()
        {
            HashSet<string> propertiesName;
            // True only while a batch is open on this thread and it holds at least one queued name
            // for this object.
            return _propertiesRaisePropertyChangedWaiting != null &&
                _propertiesRaisePropertyChangedWaiting.TryGetValue(this, out propertiesName) &&
                propertiesName.IsNotNullOrEmpty();

        }

        /// <summary>
        /// Deferral is on by default; an override returning false sends RaisePropertyChanged down
        /// the immediate path instead of the batch.
        /// </summary>
        internal virtual bool CanDeferRaisePropertyChanged { get { return true; } }

        void IBindableObjectBaseInternal.RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal void RaisePropertyChanged(string propertyName)
        {
            // VerifyProperty returning false drops the notification on both paths.
            if (VerifyProperty(propertyName))
            {

                // Immediate path: the event fires now, then dependents are raised the same way,
                // each immediately and recursively, with no queue and no re-entrancy set involved.
                if (!CanDeferRaisePropertyChanged)
                {
                    if (BeforeRaisePropertyChanged(propertyName))
                    {
                        TraceData.RaisePropertyChanged_Begin(this, propertyName);
                        try
                        {
                            // Copying the delegate to a local keeps it from turning null between
                            // the check and the call if a handler unsubscribes on another thread.
                            var handlerPropertyChanged = PropertyChanged;
                            if (handlerPropertyChanged != null)
                            {
                                PropertyChangedEventArgs arg = GetPropertyChangedEventArgs(propertyName);
                                handlerPropertyChanged(this, arg);
                            }

                            RaiseDependOn(propertyName);
                        }
                        finally
                        {
                            TraceData.RaisePropertyChanged_End(this, propertyName);
                        }
                    }

                    return;
                }
                

                // A name whose handler is already running on this object is ignored, so a handler
                // that raises its own property again does nothing.
                if (!_propertiesRaisePropertyChanged.Contains(propertyName))
                {
                    if (_propertiesRaisePropertyChangedWaiting == null)
                    {
                        _propertiesRaisePropertyChangedWaiting = new Dictionary<BindableObjectBase, HashSet<string>>();
                    }

                    // Root detection: the first call on a thread finds the dictionary empty and
                    // gets true; calls made from inside its RaiseDependOn see a non-empty
                    // dictionary and only queue.
                    bool needInitRaisesPrparetyChangedOperation = _propertiesRaisePropertyChangedWaiting.IsEmpty();

                    // Rule : add to keeping order of raise notification
                    // add the current raiser to the waiting operation
                    if (!_propertiesRaisePropertyChangedWaiting.ContainsKey(this))
                    {
                        // The entry must exist before recursing, because
                        // CanRaiseDependOnAndWaitingProperties indexes the dictionary with this
                        // object.
                        _propertiesRaisePropertyChangedWaiting.Add(this, new HashSet<string>());
                    }

                    RaisePropertyChangedEvents(propertyName, needInitRaisesPrparetyChangedOperation);
                }
            }
        }

        private void RaisePropertyChangedEvents(string propertyName, bool isRootPropertyChanged)
        {
            // If anything throws, the thread's batch is set to null before rethrowing, so the next
            // raise on this thread opens a new batch instead of reusing a half-built one.
            try
            {
                RaiseWaitingPropertiesChangedAndDependOn(propertyName, isRootPropertyChanged);
            }
            catch
            {
                // Just to be sure that if an exception occured, another raise property changed environment in the same threab will not use the exception environment
                _propertiesRaisePropertyChangedWaiting = null;

                // DetailExceptionMessage : here we throw the exception to the UI
                throw;
            }

        }

        private void RaiseWaitingPropertiesChangedAndDependOn(string propertyName, bool isRootPropertyChanged)
        {
            if (CanRaiseDependOnAndWaitingProperties(propertyName))
            {
                // The name is queued before dependencies are followed so that a cycle ends: if A
                // depends on B and B on A, raising A queues {A}, DependOn raises B and queues {A,
                // B}, then B raises A, which is already queued and stops.
                _propertiesRaisePropertyChangedWaiting[this].Add(propertyName);

                try
                {
                    TraceData.RaisePropertyChanged_Potential(this, propertyName);
                    RaiseDependOn(propertyName);
                }
                finally
                {
                    // Only the root flushes, and it does so in a finally; if a nested call threw,
                    // its catch has already nulled the batch, so the flush finds nothing to raise.
                    if (isRootPropertyChanged)
                    {
                        RaiseCurrentWaitingPropertiesChanged();
                        AllRaisesForPropertiesChangedAndDependOnRealizedForRootProperty();
                    }
                }
            }
            else if (isRootPropertyChanged)
            {
                // avoid recurse raise for the same BindablObjectBase
                _propertiesRaisePropertyChangedWaiting = null;
                // The refused root still calls the completion hook after its batch is discarded.
                AllRaisesForPropertiesChangedAndDependOnRealizedForRootProperty();
            }
        }

        private bool CanRaiseDependOnAndWaitingProperties(string propertyName)
        {
            bool isPropertyAlreadyAwaitingChange = _propertiesRaisePropertyChangedWaiting[this].Contains(propertyName);
            // BeforeRaisePropertyChanged defaults to CanRaiseProperty, so while raising is
            // disabled a name is neither queued nor followed to its dependents.
            bool canRaise = BeforeRaisePropertyChanged(propertyName) && !isPropertyAlreadyAwaitingChange;
            if (canRaise)
            {
                if (_propertiesRaisePropertyChangedWaiting == null ||
                  !_propertiesRaisePropertyChangedWaiting.ContainsKey(this))
                {
                    return false;
                }
            }
            return canRaise;
        }

        private static void RaiseCurrentWaitingPropertiesChanged()
        {
            Dictionary<BindableObjectBase, HashSet<string>> waitings = _propertiesRaisePropertyChangedWaiting;
            if (waitings == null)
            {
                return;
            }
            // The batch is detached before any handler runs, so a handler that raises a property
            // starts its own root batch instead of adding to the dictionary being enumerated,
            // which would make the enumeration throw.
            _propertiesRaisePropertyChangedWaiting = null;
            foreach (var waiting in waitings)
            {
                if (waiting.Value != null)
                {
                    // Each object raises its own queued names, in the order the dictionary
                    // enumerates them.
                    waiting.Key.RaisePropertiesChanged(waiting.Value);
                }
            }
        }

        internal static void ForceRaiseAllPropertyChangedOperationWaiting(BindableObjectBase bindableObject)
        {
            HashSet<string> propertiesName;
            if (_propertiesRaisePropertyChangedWaiting != null && _propertiesRaisePropertyChangedWaiting.TryGetValue(bindableObject, out propertiesName))
            {
                // Raises this object's queued names now, ahead of the batch flush.
                bindableObject.RaisePropertiesChanged(propertiesName);
                // The entry leaves the batch only when none of the object's names is still
                // mid-raise; once removed, the later flush does not raise these names again.
                if (bindableObject._propertiesRaisePropertyChanged.Count == 0)
                {
                    _propertiesRaisePropertyChangedWaiting.Remove(bindableObject);
                }
            }
        }

        private void RaisePropertiesChanged(IEnumerable<string> propertiesName)
        {
            foreach (
                string propertyName in propertiesName)
            {
                // A name is marked before its handlers run and unmarked in the finally, so the
                // mark is cleared even when a handler throws.
                if (!_propertiesRaisePropertyChanged.Contains(propertyName))
                {
                    _propertiesRaisePropertyChanged.Add(propertyName);

                    try
                    {
                        PropertyChangedEventHandler handlerPropertyChanged = PropertyChanged;
                        if (handlerPropertyChanged != null)
                        {
                            PropertyChangedEventArgs arg = GetPropertyChangedEventArgs(propertyName);
                            TraceData.RaisePropertyChanged_Begin(this, propertyName);
                            try
                            {
                                handlerPropertyChanged(this, arg);
                            }
                            finally
                            {
                                TraceData.RaisePropertyChanged_End(this, propertyName);
                            }
                        }
                    }
                    finally
                    {
                        _propertiesRaisePropertyChanged.Remove(propertyName);
                        // AfterRaisePropertyChanged runs for each name that went through, whether
                        // or not anyone is subscribed.
                        AfterRaisePropertyChanged(propertyName);
                    }
                }
            }
        }

        /// <summary>
        /// if true, call DependOn handler
        /// </summary>
        /// <param name="propertyName">Name of the property to by raised</param>
        protected virtual bool BeforeRaisePropertyChanged(string propertyName)
        {
            // Default gate used by both paths: raise and follow dependencies only while the
            // disable counter is zero.
            return CanRaiseProperty;
        }

        /// <summary>
        /// called just after PropertyChanged  
        /// </summary>
        /// <param name="propertyName">Name of the property after raised</param>
        protected virtual void AfterRaisePropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Raises the properties depending on the given property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected virtual void RaiseDependOn(string propertyName)
        {
        }

        #endregion
        #region DisableRaisePropertyChanged and plenty

        /// <summary>
        /// The explicit interface members forward to the internal methods so callers holding only
        /// the interface can disable and enable raising.
        /// </summary>
        void IBindableObjectBaseInternal.DisableRaisePropertyChanged()
        {
            DisableRaisePropertyChanged();
        }

        internal void DisableRaisePropertyChanged()
        {
            _disableRaiseProperty++;
        }

        void IBindableObjectBaseInternal.EnableRaisePropertyChanged()
        {
            EnableRaisePropertyChanged();
        }

        internal void EnableRaisePropertyChanged()
        {
            // Each enable must match an earlier disable; the counter is not clamped, so an extra
            // enable leaves it below zero and CanRaiseProperty stays false until it is back at
            // zero.
            _disableRaiseProperty--;
        }

        #endregion
        #region check : VerifyProperty and CheckProperty
#pragma warning disable 169
        /// <summary>
        /// Override to reject names; the default accepts every name.
        /// </summary>
        protected virtual bool VerifyProperty(string propertyName)
        {
            return true;
        }

        /// <summary>
        /// Calls to this method are compiled only into DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckProperty(string propertyName)
        {
            if (DesignModeHelper.IsInDesignMode)
            {
                return;
            }
            // The name Item[], used for indexer notifications, is not looked up as a property.
            if (!string.Equals(propertyName, "Item[]", StringComparison.Ordinal))
            {
                if (TypeDescriptor.GetProperties(this).Find(propertyName, false) == null)
                {
                    string.Format(CultureInfo.CurrentCulture, ERROR_MSG, propertyName, GetType().FullName);
                }
            }
        }
#pragma warning restore 169
        #endregion
    }
}
