using System;
using System.Collections.Generic;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Assembly Services repertory
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class AssemblyServicesAttribute : Attribute 
    {
        #region properties

        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        private readonly string _AssemblyContractName;
        
        /// <summary>
        /// Get the listof Contract class full name to register type in container
        /// </summary>
        /// <returns>List of type</returns>
        internal static List<RegisterClassInfo> RegisterServicesList { get; set; }

        /// <summary>
        /// Name of the assembly contract where the services are implemented (optional).
        /// </summary>
        public string AssemblyContractName
        {
            get { return _AssemblyContractName; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// ctor that none parameter
        /// </summary>
        public AssemblyServicesAttribute()
        {
            
        }

        /// <summary>
        /// ctor with one parameter
        /// </summary>
        /// <param name="assemblyContractName">Name of the assembly contract where the services are implemented (optional).</param>
        public AssemblyServicesAttribute(string assemblyContractName)
        {
            // Stored as given with no check; null or empty is kept as is.
            this._AssemblyContractName = assemblyContractName;
        }

        #endregion
    }
    /// <summary>
    /// Struct to store information of register class
    /// </summary>
    [Serializable]
    internal struct RegisterClassInfo
    {
        /// <summary>
        /// The assembly name and the full name of contract class related (with namespace).
        /// <b>Must be in the same assembly.</b>
        /// </summary>
        public string AlmostFullNameType { get; set; }
        /// <summary>
        /// The full type name that contains the $assembly name
        /// </summary>
        public string FullNameType { get; set; }
    }
}
