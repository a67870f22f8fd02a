using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading;
using Lanlavik;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.ApplicationContainers;
using ProtocolType = Lanlavik.ServiceModel.Configuration.Internal.ProtocolType;

namespace Lanlavik.ServiceModel.Description
{
    /// <summary>
    /// This class implements all base functionality used to manage the client context.
    /// </summary>
    public abstract class ContextBase : IDisposable
    {

        /// <summary>
        /// While null, the context has no thread owner, so writes skip both the lock and the owner
        /// check.
        /// </summary>
        internal IServiceProviderForMWC _serviceProvider = null;
        private readonly ReaderWriterLockSlim _itemsLock = new ReaderWriterLockSlim();
        private readonly object _writeLock = new object();
        private Dictionary<string, object> _properties = new Dictionary<string, object>();
        internal Dictionary<string, object> Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
            }
        }

        internal static string ContextHeaderNamespace = "http://schemas.vendor.example/Framework.ServiceModel/Dispatcher/ContextHeaderNames/2009/03";

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextBase"/> class.
        /// </summary>
        protected ContextBase()
        { }

        /// <summary>
        /// Changes or creates the value of the specified context parameter.
        /// <para>If the value is null, parameter is removed of context.</para>
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <param name="value">
        /// Value of context parameter.
        /// </param>
        private void InternalSetValue(string key, object value)
        {
            // -> No need to notifiy when the value is changed
            _properties.Remove(key);

            if (value != null)
            {
                _properties.Add(key, value);
            }
        }

        /// <summary>
        /// Changes or creates the value of the specified context parameter.
        /// <para>If the value is null, parameter is removed of context.</para>
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <param name="value">
        /// Value of context parameter.
        /// </param>
        protected void SetValue(string key, object value)
        {
	        // Without a service provider the write is unlocked, so concurrent Read calls on the
	        // same instance are not excluded.
	        if (_serviceProvider == null)
	        {
		        InternalSetValue(key, value);
	        }
	        else
	        {
		        // Only the owning thread may write; other threads must use CopyFrom, and only when
		        // the standard parameters allow it.
		        if (!_serviceProvider.IsCurrentThreadOwner)
		        {
			        throw new NotSupportedException("Change of context information in a secondary thread is not allowed.");
		        }

		        _itemsLock.EnterWriteLock();

		        try
		        {
			        InternalSetValue(key, value);
		        }
		        finally
		        {
			        _itemsLock.ExitWriteLock();
		        }
	        }
        }

        /// <summary>
        /// Gets the value of the specified context parameter.
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <returns>
        /// Value of context parameter.
        /// </returns>
        internal string GetValueProperties(string key)
        {
            return GetValue(key);
        }

        /// <summary>
        /// Returns the value of the specified context parameter.
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <returns>
        /// Value of context parameter.
        /// </returns>
        protected string GetValue(string key)
        {
            return GetValue(key, (string)null);
        }

        /// <summary>
        /// Returns the value of the specified key field, or the default value if the key is not found.
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <param name="defaultValue">
        /// Si la clé n'existe pas dans le contexte on renvoie cette valeur.
        /// </param>
        /// <returns>
        /// Value of context parameter.
        /// </returns>
        protected string GetValue(string key, string defaultValue)
        {
            // Reads take the read lock because a secondary thread may replace the whole context
            // through CopyFrom.
            if ((_serviceProvider != null) && (!_serviceProvider.IsCurrentThreadOwner))
            {
                throw new NotSupportedException("Reading of information in context directly in a secondary thread is not allowed. To do this, use the method ClientContext.Read");
            }

            if (TryGetValueLocked(key, out var value))
            {
                // A stored non-string is returned through ToString, so an int 5 comes back as "5".
                return value?.ToString();
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified key field, or the default value if the key is not found.
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <param name="defaultValue">
        /// Si la clé n'existe pas dans le contexte on renvoie cette valeur.
        /// </param>
        /// <returns>
        /// Value of context parameter.
        /// </returns>
        protected int GetValue(string key, int defaultValue)
        {
            if ((_serviceProvider != null) && (!_serviceProvider.IsCurrentThreadOwner))
            {
                throw new NotSupportedException("Reading of information in context directly in a secondary thread is not allowed. To do this, use the method ClientContext.Read");
            }

            if (TryGetValueLocked(key, out var value))
            {
               // Throws InvalidCastException if the stored value is not a boxed int, for example
               // the string "5".
               return (int)value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the value of the specified key field, or the default value if the key is not found.
        /// </summary>
        /// <param name="key">
        /// Name of context parameter.
        /// </param>
        /// <param name="defaultValue">
        /// Si la clé n'existe pas dans le contexte on renvoie cette valeur.
        /// </param>
        /// <returns>
        /// Value of context parameter.
        /// </returns>
        protected bool GetValue(string key, bool defaultValue)
        {
            if ((_serviceProvider != null) && (!_serviceProvider.IsCurrentThreadOwner))
            {
                throw new NotSupportedException("Reading of information in context directly in a secondary thread is not allowed. To do this, use the method ClientContext.Read");
            }

            // Accepts a real bool or a string that Boolean.TryParse reads, such as "True" or
            // "false"; any other value yields the default.
            if (TryGetValueLocked(key, out var value) && (value != null))
            {
                if (value is bool)
                {
                    return (bool)value;
                }

                if ((value is string valueAsString) && Boolean.TryParse(valueAsString, out var result))
                {
                    return result;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads a value under the read lock, unless this thread already holds the lock, because a
        /// secondary thread may replace the whole context through CopyFrom.
        /// </summary>
        private bool TryGetValueLocked(string key, out object value)
        {
            var takeLock = !_itemsLock.IsReadLockHeld && !_itemsLock.IsWriteLockHeld;
            if (takeLock)
            {
                _itemsLock.EnterReadLock();
            }
            try
            {
                return _properties.TryGetValue(key, out value);
            }
            finally
            {
                if (takeLock)
                {
                    _itemsLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Copy all key/value pairs of "source" into "destination".
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        private void CopyContext(ContextBase source, ContextBase destination)
        {
            // The caller must hold the source's read lock or be its owner; the destination is
            // written without taking its lock.
            foreach (var key in source._properties.Keys)
            {
                destination.InternalSetValue(key, source._properties[key]);
            }
        }

        /// <summary>
        /// Clone the general context.
        /// </summary>
        /// <returns>A clone of the general context</returns>
        public TClientContext Clone<TClientContext>() where TClientContext : ContextBase, new()
        {
            var clone = new TClientContext();

            // The copy runs under this context's read lock, so the clone is a consistent snapshot;
            // values are shared, not deep-copied.
            Read((TClientContext currentContext) =>
            {
                CopyContext(currentContext, clone);
            });

            return clone;
        }

        /// <summary>
        /// Permet de lire le contexte en mode thread-safe.
        /// </summary>
        /// <typeparam name="TClientContext"></typeparam>
        /// <param name="readContextDelegate"></param>
        public void Read<TClientContext>(DelegateReadContext<TClientContext> // ReSharper disable once UnusedParameter.Global
            readContextDelegate) where TClientContext : ContextBase
        {
            _itemsLock.EnterReadLock();

            try
            {
                readContextDelegate(this as TClientContext);
            }
            finally
            {
                _itemsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Copy the specified client context properties into the current client context.
        /// </summary>
        /// <param name="clientContext">The client context.</param>
        public void CopyFrom<TClientContext>(TClientContext clientContext) where TClientContext : ContextBase
        {
            // Unlike SetValue, a secondary thread may replace the whole context when
            // ChangeContextInSecondaryThreadAllowed is set.
            if ((_serviceProvider != null)
                && (!_serviceProvider.IsCurrentThreadOwner)
                && (!Lanlavik.ServiceModel.Runtime.StandardServiceParametersBase.StandardParameters.ChangeContextInSecondaryThreadAllowed))
            {
                throw new NotSupportedException("Change of context information in a secondary thread is not allowed.");
            }

            _itemsLock.EnterWriteLock();

            try
            {
                // Clearing first makes this a full replacement, so keys missing from the source
                // are dropped.
                _properties.Clear();
                // Passing this context as its own source would clear it before copying, leaving it
                // empty.
                CopyContext(clientContext, this);
            }
            finally
            {
                _itemsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Permet de mettre à jour le contexte en mode thread-safe. Ne déclenche pas d'évènement ContextUpdatedEvent.
        /// </summary>
        /// <typeparam name="TClientContext"></typeparam>
        /// <param name="writeContextDelegate"></param>
        public void Write<TClientContext>(DelegateWriteContext<TClientContext> // ReSharper disable once UnusedParameter.Global
            writeContextDelegate) where TClientContext : ContextBase, new()
        {
            // The delegate edits a private clone, and the result is copied back in one
            // write-locked step, so readers never see a half-finished update. Writes take turns,
            // so each clone holds the previous write and no write overwrites another.
            lock (_writeLock)
            {
                var cloneContext = Clone<TClientContext>();

                writeContextDelegate(cloneContext);

                CopyFrom(cloneContext);
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Clear()
        {
            if ((_serviceProvider != null) && (!_serviceProvider.IsCurrentThreadOwner))
            {
                throw new NotSupportedException("Change of context information in a secondary thread is not allowed.");
            }

            _itemsLock.EnterWriteLock();

            try
            {
                _properties.Clear();
            }
            finally
            {
                _itemsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Only the lock is disposed; the property dictionary is left for the garbage collector.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _itemsLock.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Copies to external context.
        /// </summary>
        /// <param name="destContext">The destination context.</param>
        public void CopyToExternalContext(ExternalContextBase destContext)
        {
            // Values are converted to strings, so the external context loses the original types.
            destContext.Properties.Clear();
            foreach (var key in Properties.Keys)
            {
                destContext.Properties.Add(key, Properties[key].ToString());
            }
        }

        /// <summary>
        /// Determines whether the specified object is a context holding the same properties.
        /// </summary>
        /// <param name="ctxtThis">The context to compare.</param>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        internal static bool AreEquals(ContextBase ctxtThis, object obj)
        {
            if (obj == null)
                return false;
            var ctxt = obj as ContextBase;
            if (ctxt == null)
                return false;

            // Equality compares entry counts and then values through Equals, so the int 1 and the
            // string "1" are not equal.
            if ((ctxt.Properties == null) && (ctxtThis.Properties == null))
                return true;
            if ((ctxt.Properties == null) || (ctxtThis.Properties == null))
                return false;
            if (ctxt.Properties.Count != ctxtThis.Properties.Count)
                return false;

            foreach (var kv1 in ctxt.Properties)
            {
                Object val2;
                if (!ctxtThis.Properties.TryGetValue(kv1.Key, out val2))
                    return false;

                // Two null values count as equal; a null on only one side reaches Equals on
                // kv1.Value.
                if ((kv1.Value == null) && (val2 == null))
                    continue;
                if (!kv1.Value.Equals(val2))
                    return false;
            }

            return true;
        }
    }
}
