using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Lanlavik.ServiceModel
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class StandardFaultsAttribute : Attribute, IContractBehavior
    {
        #region Fields (1) 

        /// <summary>
        /// Every operation of a marked contract gets a declared fault for each type in this list.
        /// </summary>
        private static readonly Type[] Faults = new Type[] { typeof(ApplicationFault) };

        #endregion Fields 

        #region Methods (6) 

        // Public Methods (4) 

        /// <summary>
        /// The method which is responsible for settings
        /// the Faults and Parameters that are to be applied to operations in a particular contract.
        /// </summary>
        /// 
        /// <param name="contractDescription">
        /// The Contract Description for which the custom behaviors are being configured.
        /// </param>
        /// 
        /// <param name="endpoint">
        /// The endpoint for which the custom behavior is being configured.
        /// </param>
        /// 
        /// <param name="bindingParameters">
        /// The binding parameters.
        /// </param>
        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {

        }

        /// <summary>
        /// The method which executed when we defining custom behavior at the
        /// client side.
        /// </summary>
        /// 
        /// <param name="contractDescription">
        /// The Contract Description for which the custom behaviors are being configured.
        /// </param>
        /// 
        /// <param name="endpoint">
        /// The endpoint for which the custom behavior is being configured.
        /// </param>
        /// 
        /// <param name="clientRuntime">
        /// The client runtime.
        /// </param>
        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {

        }

        /// <summary>
        /// The method which executed when we defining custom behavior at the
        /// Server side i.e. while creating the EndPoint.
        /// </summary>
        /// 
        /// <param name="contractDescription">
        /// The Contract Description for which the custom behaviors are being configured.
        /// </param>
        /// 
        /// <param name="endpoint">
        /// The endpoint for which the custom behavior is being configured.
        /// </param>
        /// 
        /// <param name="dispatchRuntime">
        /// The dispatch Runtime.
        /// </param>
        public void ApplyDispatchBehavior(
                               ContractDescription contractDescription,
                               ServiceEndpoint endpoint,
                               DispatchRuntime dispatchRuntime)
        {

        }

        /// <summary>
        /// The method which implemented for validation, If we want to verify that the contract
        /// can be supported by the binding.
        /// </summary>
        /// 
        /// <param name="contractDescription">
        /// The Contract Description for which the custom behaviors are being configured.
        /// </param>
        /// 
        /// <param name="endpoint">
        /// The endpoint for which the custom behavior is being configured.
        /// </param>
        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
            // Faults are added in Validate, which WCF calls while opening the host or channel, so
            // operations gain the fault before use. Running it again on the same description skips
            // faults already present.
            foreach (OperationDescription op in contractDescription.Operations)
            {
                foreach (Type t in Faults)
                {
                    if (op.Faults.Find(t.Name) == null)
                        op.Faults.Add(this.MakeFault(t));
                }
            }
        }

        // Private Methods (1) 

        private FaultDescription MakeFault(Type detailType)
        {
            // The type name serves as both fault action and fault name, so two fault types with
            // the same short name would collide.
            var action = detailType.Name;
            var result = new FaultDescription(action);
            result.DetailType = detailType;
            result.Name = detailType.Name;
            // Must equal the namespace on ApplicationFault's DataContract, or clients cannot match
            // the fault detail.
            result.Namespace = "http://schemas.vendor.example/ServiceModel/Exceptions/2010/01";
            return result;
        }

        #endregion Methods 
    }
}
