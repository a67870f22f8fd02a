// The object-scope machinery: descriptions of objects by scope, the contexts that keep their instances.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.ComponentModel
{
    /// <summary>Lifetime of the instance an <see cref="IObjectDescription"/> designates.</summary>
    public enum ObjectScope
    {
        /// <summary>One instance per description in the process.</summary>
        Singleton,
        /// <summary>One instance per description for the application (the process).</summary>
        Application,
        /// <summary>One instance per description and per thread (or per context that manages this scope).</summary>
        PerContextOrThread,
        /// <summary>One instance per service (resolved by the service's <see cref="ObjectContext"/>).</summary>
        Service,
        /// <summary>One instance per service instance (resolved by its <see cref="ObjectContext"/>); a new one each time elsewhere.</summary>
        Instance,
    }

    /// <summary>Describes an object by its scope; the object is obtained from an <see cref="IObjectProvider"/>.</summary>
    public interface IObjectDescription
    {
        ObjectScope Scope { get; }

        /// <summary>Creates a new instance; <paramref name="source"/> is the provider that asks for it.</summary>
        object CreateInstanceFor(IObjectProvider source);
    }

    /// <summary>Describes an object of type <typeparamref name="TDescriptableObject"/> (covariant: a description of a
    /// derived type also describes its base, as 007's cache fillers need).</summary>
    public interface IObjectDescription<out TDescriptableObject> : IObjectDescription where TDescriptableObject : class
    {
    }

    /// <summary>Gives the instance a description designates, within the description's scope.</summary>
    public interface IObjectProvider
    {
        TDescriptableObject InstanceFor<TDescriptableObject>(IObjectDescription<TDescriptableObject> description) where TDescriptableObject : class;
    }

    /// <summary>An object provider that owns an <see cref="ObjectContext"/>.</summary>
    public interface IObjectProviderOwner : IObjectProvider
    {
        void TranslateFor(IObjectDescription refDescription, IObjectDescription bindedDescription);
    }

    /// <summary>An object created from a description, which it keeps.</summary>
    public interface IDescriptableObject
    {
        IObjectDescription AssociatedDescription { get; }
    }

    /// <summary>Base of the objects created from a description.</summary>
    public abstract class DescriptableObjectBase : IDescriptableObject
    {
        public IObjectDescription AssociatedDescription { get; internal set; }
    }

    /// <summary>
    /// A described object that also provides objects: what it asks for is resolved by scope, and it is given as
    /// the source of what it creates.
    /// </summary>
    public abstract class DescriptableObjectContextOwnerBase : DescriptableObjectBase, IObjectProvider
    {
        protected DescriptableObjectContextOwnerBase()
        {
        }

        public TDescriptableObject InstanceFor<TDescriptableObject>(IObjectDescription<TDescriptableObject> description) where TDescriptableObject : class
        {
            return Internal.ObjectDescriptionHelper.InstanceFor(description, this);
        }

        protected TProvider GetProvider<TProvider>(IObjectDescription<TProvider> description) where TProvider : class
        {
            return InstanceFor(description);
        }
    }

    /// <summary>
    /// Keeps the instances of the descriptions whose scope it manages (e.g. Service, Instance for a service
    /// application); other scopes are resolved globally. A description can be translated to another one.
    /// </summary>
    public class ObjectContext : IObjectProvider
    {
        private readonly IObjectProviderOwner _owner;
        private readonly ObjectScope[] _scopes;
        private readonly ConcurrentDictionary<IObjectDescription, object> _instances = new ConcurrentDictionary<IObjectDescription, object>();
        private readonly ConcurrentDictionary<IObjectDescription, IObjectDescription> _translations = new ConcurrentDictionary<IObjectDescription, IObjectDescription>();

        /// <summary>Tells whether an object is a remoting proxy (set at start by the framework's initializer).</summary>
        public static Func<object, bool> IsTransparentProxy { get; set; }

        public ObjectContext(IObjectProviderOwner owner, params ObjectScope[] scopes)
        {
            Requires.NotNull(owner, "owner");
            _owner = owner;
            _scopes = scopes ?? new ObjectScope[0];
        }

        public TDescriptableObject InstanceFor<TDescriptableObject>(IObjectDescription<TDescriptableObject> description) where TDescriptableObject : class
        {
            Requires.NotNull(description, "description");
            IObjectDescription translated;
            if (_translations.TryGetValue(description, out translated))
            {
                var typed = translated as IObjectDescription<TDescriptableObject>;
                if (typed == null)
                {
                    throw new InvalidOperationException("The translated description does not describe a " + typeof(TDescriptableObject).FullName);
                }
                description = typed;
            }

            if (_scopes.Contains(description.Scope))
            {
                return (TDescriptableObject)_instances.GetOrAdd(description, d => d.CreateInstanceFor(_owner));
            }
            return Internal.ObjectDescriptionHelper.InstanceFor(description, _owner);
        }

        public void TranslateFor(IObjectDescription refDescription, IObjectDescription bindedDescription)
        {
            Requires.NotNull(refDescription, "refDescription");
            Requires.NotNull(bindedDescription, "bindedDescription");
            _translations[refDescription] = bindedDescription;
        }
    }
}

namespace Lanlavik.ComponentModel.Internal
{
    /// <summary>Base of the descriptions: a scope, and how to create the instance.</summary>
    public abstract class ObjectDescriptionBase<TDescriptableObject> : IObjectDescription<TDescriptableObject> where TDescriptableObject : class
    {
        protected ObjectDescriptionBase(ObjectScope scope)
        {
            Scope = scope;
        }

        public ObjectScope Scope { get; private set; }

        /// <summary>Creates the instance (overridden by descriptions that need no provider).</summary>
        protected virtual TDescriptableObject CreateInstance()
        {
            throw new NotSupportedException("CreateInstance is not implemented by " + GetType().FullName);
        }

        /// <summary>Creates the instance for the provider that asks for it.</summary>
        protected virtual TDescriptableObject CreateInstance(IObjectProvider source)
        {
            return CreateInstance();
        }

        object IObjectDescription.CreateInstanceFor(IObjectProvider source)
        {
            TDescriptableObject instance = CreateInstance(source);
            var descriptable = instance as DescriptableObjectBase;
            if (descriptable != null)
            {
                descriptable.AssociatedDescription = this;
            }
            return instance;
        }
    }

    /// <summary>Global resolution of descriptions by scope.</summary>
    public static class ObjectDescriptionHelper
    {
        private static readonly ConcurrentDictionary<IObjectDescription, object> _applicationInstances = new ConcurrentDictionary<IObjectDescription, object>();

        [ThreadStatic]
        private static Dictionary<IObjectDescription, object> _threadInstances;

        public static TDescriptableObject InstanceFor<TDescriptableObject>(IObjectDescription<TDescriptableObject> description, IObjectProvider source) where TDescriptableObject : class
        {
            Requires.NotNull(description, "description");
            switch (description.Scope)
            {
                case ObjectScope.Singleton:
                case ObjectScope.Application:
                    return (TDescriptableObject)_applicationInstances.GetOrAdd(description, d => d.CreateInstanceFor(source));
                case ObjectScope.PerContextOrThread:
                case ObjectScope.Service:
                    if (_threadInstances == null)
                    {
                        _threadInstances = new Dictionary<IObjectDescription, object>();
                    }
                    object instance;
                    if (!_threadInstances.TryGetValue(description, out instance))
                    {
                        instance = description.CreateInstanceFor(source);
                        _threadInstances.Add(description, instance);
                    }
                    return (TDescriptableObject)instance;
                default:
                    return (TDescriptableObject)description.CreateInstanceFor(source);
            }
        }

        /// <summary>Forgets the instances of a description (they are created again on next demand).</summary>
        public static void UnregisterDescription(IObjectDescription description)
        {
            if (description == null)
            {
                return;
            }
            object removed;
            _applicationInstances.TryRemove(description, out removed);
            if (_threadInstances != null)
            {
                _threadInstances.Remove(description);
            }
        }
    }
}
