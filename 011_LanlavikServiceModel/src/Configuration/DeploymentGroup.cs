/*
 * Holds the settings of one deployment group: where its services run, which application and
 * version they belong to, its service groups by name, and flags that EndPointGenerator reads when
 * it composes endpoint addresses, headers and names. Only Name is fixed at construction; every
 * other property can be set afterwards, and all string fields start empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lanlavik.ServiceModel.Configuration
{
    class DeploymentGroup
    {
        readonly string _name = string.Empty;
        Dictionary<string,ServiceGroup> _serviceGroupCollection= new Dictionary<string,ServiceGroup>();
        string _machineAddress = string.Empty;
        string _optionnalPublicMachineAddress = string.Empty;
        string _address = string.Empty;
        string _parameter = string.Empty;
        string _applicationName = string.Empty;
        string _version = string.Empty;
        bool _ThirdPartyApplication = false;
        bool _persistentService = false;
        bool _requestAppDirectory = false;
        string _extendedName = string.Empty;

        /// <summary>
        /// Stored as text and null until MetaData is set; Convert.ToBoolean returns false for a
        /// null string, so MetaData reads false by default, and the setter stores "True" or
        /// "False", which read back the same.
        /// </summary>
        private string _metaData = null;

        internal Dictionary<string,ServiceGroup> ServiceGroupCollection { get { return _serviceGroupCollection; } set { _serviceGroupCollection = value; } }
        internal string Name { get { return _name; } }
        internal string Version { get { return _version; } set { _version = value; } }
        internal bool ThirdPartyApplication { get { return _ThirdPartyApplication; } set { _ThirdPartyApplication = value; } }
        internal string MachineAddress { get { return _machineAddress; } set { _machineAddress = value; } }
        internal string OptionnalPublicMachineAddress { get { return _optionnalPublicMachineAddress; } set { _optionnalPublicMachineAddress = value; } }
        internal bool MetaData
        {
            get { return Convert.ToBoolean(_metaData, CultureInfo.InvariantCulture); }
            set { _metaData = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }
        internal string ApplicationName { get { return _applicationName; } set { _applicationName = value; } }
        internal string ExtendedName { get { return _extendedName; } set { _extendedName = value; } }
        internal string Address { get { return _address; } set { _address = value; } }
        internal string Parameter { get { return _parameter; } set { _parameter = value; } }
        internal bool PersistentService { get { return _persistentService; } set { _persistentService = value; } }
        internal bool RequestAppDirectory { get { return _requestAppDirectory; } set { _requestAppDirectory = value; } }

        /// <summary>
        /// A missing machine-address XML attribute leaves MachineAddress empty, never null, so
        /// later string concatenation and Replace calls still work.
        /// </summary>
        internal DeploymentGroup(string name, System.Xml.XmlAttribute machineAddress)
        {
            _name = name;
            if (machineAddress != null)
            {
                _machineAddress = machineAddress.Value;
            }
            else
            {
                _machineAddress = string.Empty;
            }
        }
    }
}
