using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Lanlavik.ServiceModel
{
    public delegate void AnonymousAccessEventHandler(object sender, AnonymousAccessEventArgs e);

    public class AnonymousAccessEventArgs : EventArgs
    {
        public AnonymousAccessEventArgs(DispatchOperation dispatchOperation, OperationDescription operationDescription)
        {
            DispatchOperation = dispatchOperation;
            OperationDescription = operationDescription;
        }

        public DispatchOperation DispatchOperation { get; }

        public OperationDescription OperationDescription { get; }
    }

    /// <summary>
    /// Marks an operation that is called without a token. When a service host applies the
    /// operation's behaviours, the host is told through <see cref="ApplyDispatchBehaviorEvent"/>.
    /// The attribute is not itself an operation behaviour: Mono adds such attributes twice when the
    /// contract derives from another interface (IServiceBase) and fails, so the service host adds
    /// the behaviour (<see cref="AddOperationBehavior"/>) on both runtimes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class AnonymousAccessAttribute : Attribute
    {
        public static event AnonymousAccessEventHandler ApplyDispatchBehaviorEvent;

        /// <summary>Adds the anonymous access behaviour to an operation whose method carries the attribute.</summary>
        internal static void AddOperationBehavior(OperationDescription operation)
        {
            var method = operation.SyncMethod ?? operation.BeginMethod;
            if (method != null && method.IsDefined(typeof(AnonymousAccessAttribute), true) && operation.Behaviors.Find<Behavior>() == null)
            {
                operation.Behaviors.Add(new Behavior());
            }
        }

        private sealed class Behavior : IOperationBehavior
        {
            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
            {
            }

            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                ApplyDispatchBehaviorEvent?.Invoke(this, new AnonymousAccessEventArgs(dispatchOperation, operationDescription));
            }

            public void Validate(OperationDescription operationDescription)
            {
            }
        }
    }
}
