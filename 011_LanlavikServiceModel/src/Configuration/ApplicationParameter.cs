/*
 * Holds one application's settings (security, timeout, streaming, encoding, compression) on top of
 * a shared BaseParameter template. It writes that template's binding and endpoint behavior XML
 * into a configuration under the application's own name. GenerateBindingConfig copies the template
 * binding as text, renames it, and applies the security, timeout and transfer mode overrides in
 * that order before merging. GenerateEndPointBehaviorsConfig copies the template endpoint behavior
 * the same way into one shared container. BaseParameter must be set before either generator runs.
 */
#region using directives

using System;
using System.Globalization;
using System.ServiceModel;
using System.Xml;

using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Compression;


#endregion

namespace Lanlavik.ServiceModel.Configuration
{
    internal class ApplicationParameter
    {
        /// <summary>
        /// Nothing in this class sets this property; GetNonSecureClone builds such a copy but
        /// leaves the assignment to the caller.
        /// </summary>
        internal ApplicationParameter NonSecureApplicationParameter { get; set; }

        internal ApplicationParameter(string name)
        {
            _name = name;
        }

        internal void GenerateBindingConfig(XmlElement bindings)
        {
            if (_baseParameter.Binding.Node != null)
            {
                bool bBindingTypeExist = false;
                XmlNode bindingTypeExist = null;

                // Looks for an existing element named after the binding type, for example
                // netTcpBinding, so that applications sharing that type end up under one element.
                foreach (XmlNode node in bindings.ChildNodes)
                {
                    if (node.Name == _baseParameter.Binding.BindingType.ToString())
                    {
                        bBindingTypeExist = true;
                        bindingTypeExist = node;
                        break;
                    }
                }

                XmlNode bindingType = bindings.OwnerDocument.CreateElement(_baseParameter.Binding.BindingType.ToString());

                // This is plain text replacement of every occurrence of the template name. With
                // template Default and application MyApp, name="Default" becomes name="MyApp", and
                // DefaultServiceManager becomes MyAppServiceManager, which is the name
                // SecurityOverload looks for.
                bindingType.InnerXml = _baseParameter.Binding.GetCustomParametersAsXml().ParentNode.InnerXml.Replace(this.BaseParameter.Name, _name);

                // The overrides edit the detached copy before it is merged.
                SecurityOverload(bindingType);

                TimeOutOverload(bindingType);

                TransferModeOverload(bindingType);

                // Appending the copy's children as text keeps one element per binding type. The
                // fresh element itself is appended only when no such element exists yet.
                if (bBindingTypeExist && bindingTypeExist != null)
                {
                    // Concatenation
                    bindingTypeExist.InnerXml += bindingType.InnerXml;
                }
                else
                {
                    bindings.AppendChild(bindingType);
                }
            }
        }
        internal void GenerateEndPointBehaviorsConfig(XmlElement behaviors)
        {
            XmlNode endPointBehavior;

            // The single endpoint behaviors container is reused and is created only when missing,
            // so calls for several applications all add to the same container.
            if (!behaviors.HasChildNodes)
            {
                endPointBehavior = behaviors.OwnerDocument.CreateElement(ConstClass.ItemEndPointBehaviors);
                behaviors.AppendChild(endPointBehavior);
            }
            else 
            {
                endPointBehavior = behaviors.SelectSingleNode(ConstClass.ItemEndPointBehaviors);
                if (endPointBehavior == null)
                {
                    endPointBehavior = behaviors.OwnerDocument.CreateElement(ConstClass.ItemEndPointBehaviors);
                    behaviors.AppendChild(endPointBehavior);
                }
            }

            XmlNode tmpEndPointBehavior = _baseParameter.EndPointBehavior.GetCustomParametersAsXml();
            if (tmpEndPointBehavior != null)
            {
                // The xmlns attribute is removed from the returned node before its parent's inner
                // XML is copied, so the copied text carries no such declaration. The name is then
                // replaced as it is for bindings.
                tmpEndPointBehavior.Attributes.Remove(tmpEndPointBehavior.Attributes[ConstClass.AttributeXmlns]);
                endPointBehavior.InnerXml += tmpEndPointBehavior.ParentNode.InnerXml.Replace(this.BaseParameter.Name, _name);
            }
        }

        #region Surcharge
        /// <summary>
        /// Only netTcpBinding and netNamedPipeBinding are changed. On sets mode to Transport and
        /// Off sets it to None, on the application's binding and, when present, on its
        /// ServiceManager binding. Default keeps the copied mode.
        /// </summary>
        private void SecurityOverload(XmlNode bindingType)
        {
            XmlNode security = bindingType.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/binding[@name='{0}']/security", _name));
            XmlNode securityServiceManager = bindingType.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/binding[@name='{0}ServiceManager']/security", _name));
            switch (_baseParameter.Binding.BindingType)
            {
                case BindingType.netTcpBinding:
                case BindingType.netNamedPipeBinding:
                    if (SecurityModeValue == SecurityModeValue.On)
                    {
                        security.Attributes["mode"].Value = Convert.ToString(SecurityMode.Transport, CultureInfo.InvariantCulture);
                        if (securityServiceManager != null)
                        {
                            securityServiceManager.Attributes["mode"].Value = Convert.ToString(SecurityMode.Transport, CultureInfo.InvariantCulture);
                        }
                    }
                    else if (SecurityModeValue == SecurityModeValue.Off)
                    {
                        security.Attributes["mode"].Value = Convert.ToString(SecurityMode.None, CultureInfo.InvariantCulture);
                        if (securityServiceManager != null)
                        {
                            securityServiceManager.Attributes["mode"].Value = Convert.ToString(SecurityMode.None, CultureInfo.InvariantCulture);
                        }
                    }
                    break;
            }
        }
        private void TimeOutOverload(XmlNode bindingType)
        {
            // An empty timeout keeps the template's values; otherwise the same string goes to both
            // receiveTimeout and sendTimeout.
            if (!string.IsNullOrEmpty(_timeOut))
            {
                XmlNode node = bindingType.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/binding[@name='{0}']", _name));
                node.Attributes["receiveTimeout"].Value = _timeOut;
                node.Attributes["sendTimeout"].Value = _timeOut;
            }
        }
        private void TransferModeOverload(XmlNode bindingType)
        {
            // Null keeps the template's transfer mode, and false only switches the mode to
            // Buffered.
            if (_streamed.HasValue)
            {
                XmlNode node = bindingType.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/binding[@name='{0}']", _name));
                if (_streamed.Value)
                {
                    node.Attributes["transferMode"].Value = "Streamed";
                    node.Attributes["maxReceivedMessageSize"].Value = "26843545600";

                    // Without an explicit timeout, streaming gets one hour. The field itself is
                    // set, so the value persists for later calls and clones. The timeout step runs
                    // again because it already ran with the empty value.
                    if (string.IsNullOrEmpty(_timeOut))
                    {
                        _timeOut = "01:00:00";
                        TimeOutOverload(bindingType);
                    }
                }
                else
                {
                    node.Attributes["transferMode"].Value = "Buffered";
                }
            }
        }
        #endregion

        internal string Name
        {
            get { return _name; }
        }
        internal SecurityModeValue SecurityModeValue
        {
            get { return _securityMode; }
            set { _securityMode = value; }
        }
        internal CompressionType CompressionType
        {
            get { return _compressionType; }
            set { _compressionType = value; }
        }
        internal BaseParameter BaseParameter
        {
            get { return _baseParameter; }
            set { _baseParameter = value; }
        }
        internal string TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }
        internal bool? Streamed
        {
            get { return _streamed; }
            set { _streamed = value; }
        }
        internal MessageEncodingType MessageEncodingType
        {
            get { return _messageEncodingType; }
            set { _messageEncodingType = value; }
        }


        private readonly string _name = string.Empty;
        private SecurityModeValue _securityMode = SecurityModeValue.Default;
        private CompressionType _compressionType = CompressionType.Deflate;
        private string _timeOut = string.Empty;
        private bool? _streamed = null;
        private BaseParameter _baseParameter = null;
        private MessageEncodingType _messageEncodingType = MessageEncodingType.Default;

        /// <summary>
        /// The clone is named name plus suffix, copies the other settings and forces security Off.
        /// It shares the same BaseParameter instance, so both render from one template.
        /// </summary>
        internal ApplicationParameter GetNonSecureClone(string suffix)
        {
            ApplicationParameter clone = new ApplicationParameter(this._name + suffix)
            {
                BaseParameter = this._baseParameter,
                CompressionType = this._compressionType,
                MessageEncodingType = this._messageEncodingType,
                SecurityModeValue = SecurityModeValue.Off,
                Streamed = this._streamed,
                TimeOut = this._timeOut
            };
            return clone;
        }
    }
}
