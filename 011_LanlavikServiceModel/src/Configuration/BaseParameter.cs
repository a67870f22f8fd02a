/*
 * Parses a template configuration node into typed parts: one binding, endpoint behavior and
 * service behavior for the application, and one of each for the ServiceManager. The constructor
 * does all parsing in order: bindings, then endpoint behaviors, then service behaviors. An element
 * goes to the ServiceManager slot when its name attribute contains the ServiceManager marker.
 * Every slot starts as an empty object and is never set to null, so the properties return an
 * object even when the template lacks that part. ApplicationParameter reads the Binding and
 * EndPointBehavior slots to produce per-application XML.
 */
#region using directives

using System;
using System.Xml;

using Lanlavik.ServiceModel;

#endregion

namespace Lanlavik.ServiceModel.Configuration
{
    internal class BaseParameter
    {
        internal BaseParameter(string name, ConfigurationType configurationType, XmlNode baseParameter)
        {
            _name = name;
            _baseParameter = baseParameter;

            XmlNode bindings = _baseParameter.SelectSingleNode(".//" + ConstClass.ItemBindings);
            GenerateBinding(bindings);

            // Endpoint behaviors are matched at any depth below their container, but service
            // behaviors only as its direct children.
            XmlNodeList endPointBehaviorCollection = _baseParameter.SelectNodes(".//" + ConstClass.ItemEndPointBehaviors + "//" + ConstClass.ItemBehavior);
            GenerateEndPointBehavior(endPointBehaviorCollection);

            XmlNodeList serviceBehaviorCollection = _baseParameter.SelectNodes(".//" + ConstClass.ItemServiceBehaviors + "/" + ConstClass.ItemBehavior);
            GenerateServiceBehavior(serviceBehaviorCollection);
        }

        private void GenerateBinding(XmlNode bindings)
        {
            XmlNodeList bindingCollection = bindings.SelectNodes(".//" + ConstClass.ItemBinding);
            if (bindingCollection != null)
            {
                foreach (XmlNode binding in bindingCollection)
                {
                    // Node is assigned first, so the BindingElement reads its security mode from
                    // the XML before anything else is set.
                    BindingElement be = new BindingElement();
                    be.Node = binding;

                    // The binding type is the name of the sole element child of bindings, for
                    // example netTcpBinding. With any other number of children, BindingType keeps
                    // its default value. Enum.Parse throws when the name is not a BindingType
                    // member.
                    XmlNodeList bindingTypeNodes = bindings.SelectNodes("./*");
                    if (bindingTypeNodes.Count == 1 && bindingTypeNodes[0].NodeType != XmlNodeType.Comment)
                    {
                        be.BindingType = (BindingType)Enum.Parse(typeof(BindingType), bindingTypeNodes[0].Name);
                    }
                    be.Name = binding.Attributes[ConstClass.AttributeName].Value;

                    // When several bindings fall into the same slot, the last one in document
                    // order wins.
                    if (be.Name.Contains(ConstClass.ServiceManager)) _bindingServiceManager = be;
                    else _binding = be;
                }
            }
            else
            {
                // The exception message ends with the owner document's name.
                throw new BindingNotExistException(ConstClass.MessageBindingNotExistException + " " + bindings.OwnerDocument.Name);
            }
        }
        private void GenerateEndPointBehavior(XmlNodeList endPointBehaviorCollection)
        {
            if (endPointBehaviorCollection != null)
            {
                foreach (XmlNode endPointBehavior in endPointBehaviorCollection)
                {
                    // Unlike bindings, behaviors are written into the preallocated objects,
                    // updating Node and Name in place. Here too the last matching element wins.
                    if (endPointBehavior.Attributes[ConstClass.AttributeName].Value.Contains(ConstClass.ServiceManager))
                    {
                        this._endPointBehaviorServiceManager.Node = endPointBehavior;
                        this._endPointBehaviorServiceManager.Name = endPointBehavior.Attributes[ConstClass.AttributeName].Value;
                    }
                    else
                    {
                        this._endPointBehavior.Node = endPointBehavior;
                        this._endPointBehavior.Name = endPointBehavior.Attributes[ConstClass.AttributeName].Value;
                    }
                }
            }
        }
        private void GenerateServiceBehavior(XmlNodeList serviceBehaviorCollection)
        {
            if (serviceBehaviorCollection != null)
            {
                foreach (XmlNode serviceBehavior in serviceBehaviorCollection)
                {
                    if (serviceBehavior.Attributes[ConstClass.AttributeName].Value.Contains(ConstClass.ServiceManager))
                    {
                        this._serviceBehaviorServiceManager.Node = serviceBehavior;
                        this._serviceBehaviorServiceManager.Name = serviceBehavior.Attributes[ConstClass.AttributeName].Value;
                    }
                    else
                    {
                        this._serviceBehavior.Node = serviceBehavior;
                        this._serviceBehavior.Name = serviceBehavior.Attributes[ConstClass.AttributeName].Value;
                    }
                }
            }
        }

        #region Properties
        internal BindingElement Binding
        {
            get { return _binding; }
        }
        internal string Name
        {
            get { return _name; }
        }
        internal BindingElement BindingServiceManager
        {
            get { return _bindingServiceManager; }
        }
        internal EndPointBehavior EndPointBehavior
        {
            get { return _endPointBehavior; }
        }
        internal EndPointBehavior EndPointBehaviorServiceManager
        {
            get { return _endPointBehaviorServiceManager; }
        }
        internal ServiceBehavior ServiceBeHavior
        {
            get { return _serviceBehavior; }
        }
        internal ServiceBehavior ServiceBeHaviorServiceManager
        {
            get { return _serviceBehaviorServiceManager; }
        }
        #endregion

        #region Private variables
        private readonly string _name = string.Empty;
        private BindingElement _binding = new BindingElement();
        private BindingElement _bindingServiceManager = new BindingElement();
        private EndPointBehavior _endPointBehavior = new EndPointBehavior();
        private EndPointBehavior _endPointBehaviorServiceManager = new EndPointBehavior();
        private ServiceBehavior _serviceBehavior = new ServiceBehavior();
        private ServiceBehavior _serviceBehaviorServiceManager = new ServiceBehavior();

        private XmlNode _baseParameter = null;
        #endregion
    }
}
