/*
 * Wraps one binding XML element and keeps its security mode in step with it. Assigning Node parses
 * the mode from the first security element below it. Assigning Security writes the mode back into
 * that element and, for netTcpBinding, changes an existing transport protectionLevel to
 * EncryptAndSign. BindingType should therefore be set before Security when the TCP adjustment
 * matters.
 */
#region using directives

using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

using Lanlavik.ServiceModel;

#endregion

namespace Lanlavik.ServiceModel.Configuration
{
    #region BindingElement
    internal class BindingElement : ServiceModelElement
    {
        #region XML Node
        internal override XmlNode Node
        {
            get
            {
                return base.Node;
            }
            set
            {
                base.Node = value;
                XmlNode xmlNode = Node.SelectSingleNode(".//" + ConstClass.ItemSecurity);
                if (xmlNode != null)
                {
                    // Enum.Parse is case-sensitive here, so a mode value that does not exactly
                    // match a SecurityMode member throws. Without a security element the mode
                    // stays None.
                    _security = (SecurityMode)Enum.Parse(typeof(SecurityMode), xmlNode.Attributes[ConstClass.AttributeMode].Value);
                }
            }
        }

        internal override XmlNode GetCustomParametersAsXml()
        {
            return base.GetCustomParametersAsXml();
        }
        #endregion

        #region Private variables

        private SecurityMode _security = SecurityMode.None;

        private BindingType _bindingType;
        #endregion

        #region Overload

        #region Security Overload
        private void OverloadSecurity()
        {
            if (Node != null)
            {
                XmlNode security = Node.SelectSingleNode(".//" + ConstClass.ItemSecurity);
                if (security != null)
                {
                    security.Attributes[ConstClass.AttributeMode].Value = _security.ToString();
                    switch (_bindingType)
                    {
                        case BindingType.netTcpBinding:
                            XmlElement transport = (XmlElement)security.SelectSingleNode(".//" + ConstClass.ItemTransport);
                            if (transport != null)
                            {
                                // The protection level is only overwritten when the attribute
                                // already exists; it is never added.
                                if (transport.HasAttribute(ConstClass.AttributeProtectionLevel))
                                {
                                    transport.Attributes[ConstClass.AttributeProtectionLevel].Value = "EncryptAndSign";
                                }
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        #endregion


        #region Properties
        internal SecurityMode Security
        {
            get { return _security; }
            set { _security = value; OverloadSecurity(); }
        }
        internal BindingType BindingType
        {
            get { return _bindingType; }
            set { _bindingType = value; }
        }
        #endregion
    }
    #endregion
}
