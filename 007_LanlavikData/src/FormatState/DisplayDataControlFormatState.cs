using System;
using System.Runtime.Serialization;
namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Class representing the DisplayDataControl format.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormatStateElementBase))]
    [KnownType(typeof(DisplayDataControlFormatState))]
    public class DisplayDataControlFormatState : FormatStateElementBase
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
        /// Gets or sets the master expanded indicator.
        /// </summary>
        [DataMember]
        public bool IsMasterExpanded
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of layout (filter at left or top)
        /// </summary>
        [DataMember]
        public string LayoutType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the filter width
        /// </summary>
        [DataMember]
        public double FilterSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the master width
        /// </summary>
        [DataMember]
        public double MasterSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the slave width
        /// </summary>
        [DataMember]
        public double SlaveSize
        {
            get;
            set;
        }

        ///<summary>
        /// Initializes a new instance of the DisplayDataControlFormatState class
        /// </summary>
        public DisplayDataControlFormatState()
            : base()
        {
            // All three panels start expanded. Deserialization skips this constructor, so flags
            // missing from stored data come back false.
            IsSlaveExpanded = true;
            IsMasterExpanded = true;
            IsFilterExpanded = true;
        }




        /// <summary>
        /// Détermine si l'objet spécifié est identique à l'objet actuel.
        /// </summary>
        /// <param name="obj">L'objet à comparer avec l'objet actuel.</param>
        /// <returns>true si l'objet spécifié est égal à l'objet actuel ; sinon, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is DisplayDataControlFormatState)
            {
                DisplayDataControlFormatState formatState = obj as DisplayDataControlFormatState;
                // Compares the three flags, the ordinal LayoutType and the three sizes. Name is
                // not part of this comparison.
                return this.IsFilterExpanded == formatState.IsFilterExpanded &&
                    this.IsMasterExpanded == formatState.IsMasterExpanded &&
                    this.IsSlaveExpanded == formatState.IsSlaveExpanded &&
                    String.Equals(this.LayoutType, formatState.LayoutType, StringComparison.Ordinal) &&
                    this.FilterSize == formatState.FilterSize &&
                    this.MasterSize == formatState.MasterSize &&
                    this.SlaveSize == formatState.SlaveSize;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Sert de fonction de hachage pour ce type.
        /// </summary>
        /// <returns>Un code de hachage pour l'instance en cours.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
