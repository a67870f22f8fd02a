/*
 * Records two expanded flags for a lookup control beside the Name kept by the base class. Equality
 * needs both flags and the Name to match, and the hash mixes all three.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Représente l'état de formatage d'un UIFormLookupControlFormatState
    /// </summary>
    [DataContract]
    [KnownType(typeof(DisplayDataControlFormatState))]
    public class UIFormLookupControlFormatState : FormatStateElementBase
    {
        /// <summary>
        /// Gets or sets the slave expanded indicator.
        /// </summary>
        [DataMember]
        public bool IsSlaveExpanded
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the filter expanded indicator.
        /// </summary>
        [DataMember]
        public bool IsFilterExpanded
        {
            get;
            set;
        }

        /// <summary>
        /// Another type gives false; the flags are checked first, and the base Name comparison runs
        /// only when both flags match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is UIFormLookupControlFormatState)
            {
                UIFormLookupControlFormatState formatState = obj as UIFormLookupControlFormatState;
                if (this.IsSlaveExpanded != formatState.IsSlaveExpanded
                 || this.IsFilterExpanded != formatState.IsFilterExpanded)
                    return false;
            }
            else
                return false;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running hash by 997 and XORs in one value. Example with
            // IsFilterExpanded false (hash 0): 997 + (994009 ^ 0) = 995006.
            int hash = 997 + (unchecked(997 * 997) ^ this.IsFilterExpanded.GetHashCode());
            hash = hash + ((hash) * 997 ^ this.IsSlaveExpanded.GetHashCode());
            return hash + ((hash) * 997 ^ base.GetHashCode());
        }
    }

}
