using System;
namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Information on the business of an <see cref="ContainerRoot"/>.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.Diagnostics.DebuggerDisplay("{GetType().Name} : {Label} - {Value}}")]
    public class BusinessInfo
    {
        /// <summary>
        /// Holds the freeze flag that the Value setter checks; the DataMember name keeps the
        /// serialized key stable if the field is renamed.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "IsFrozen")]
        private bool _isFrozen;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "Id")]
        private Guid _id;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "Label")]
        private string _label;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "Value")]
        private string _value;

        /// <summary>
        /// Serialized as "IsSlInfo" although the field is spelled _isSLInfo; renaming the
        /// DataMember would break reading existing packages.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "IsSlInfo")]
        private bool _isSLInfo;
    
        [System.Runtime.Serialization.DataMemberAttribute(Name = "Selected")]
        private bool _isSelected;

        #region ATTRIBUTS
        /// <summary>
        /// Indicates whether the element is frozen or not to edit.
        /// Changing the value of a frozen element throws an exception.
        /// </summary>
        public bool IsFrozen
        {
            get { return this._isFrozen; }
            internal set { this._isFrozen = value; }
        }

        /// <summary>
        /// a <see cref="System.Guid"/> to identify the information.
        /// </summary>
        public Guid Id
        {
            get { return this._id; }
            internal set { this._id = value; }
        }

        /// <summary>
        /// the label of the information.
        /// </summary>
        public string Label
        {
            get { return this._label; }
            internal set { this._label = value; }
        }
    
        /// <summary>
        /// the value of the information.
        /// </summary>
        public string Value
        {
            get { return this._value; }
            set 
            { 
                // Only Value is guarded by the freeze flag; IsSelected and the internal setters
                // stay writable on a frozen instance.
                if (this._isFrozen == false)
                    this._value = value;
                else
                    throw new PackageException("You can't modifiy the list of 'BusinessInfo' when the description is freezed.");
            }
        }
   
        /// <summary>
        /// Indicates if the information comes as an Lanlavik Software or not.
        /// </summary>
        public bool IsSLInfo
        {
            get { return this._isSLInfo; }
            internal set { this._isSLInfo = value; }
        }

        /// <summary>
        /// Indicates whether the content of the description has been selected for restoration.
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set { this._isSelected = value; }
        }
        #endregion
    
        /// <summary>
        /// One-way from here: nothing public clears the flag, only the internal IsFrozen setter
        /// can.
        /// </summary>
        internal void Freeze()
        { this._isFrozen = true; }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessInfo"/> class.
        /// </summary>
        public BusinessInfo()
        { 
            // Value starts empty rather than null, so readers of Value get String.Empty until it
            // is set, and every new info starts selected for restoration.
            this._isFrozen = false; 
            this._value = String.Empty; 
            this._isSLInfo = false;  
            this._isSelected = true;
        }

        /// <summary>
        /// Initialisation d'une nouvelle instance de la classe <see cref="BusinessInfo"/>.
        /// </summary>
        /// <param name="id">Identifiant unique de l'information métier.</param>
        /// <param name="label">Libellé visuel de l'information métier.</param>
        public BusinessInfo(Guid id, string label)
            : this()
        {
            // Both null and empty labels are refused, each with ArgumentNullException.
            if (string.IsNullOrEmpty(label))
                throw new ArgumentNullException("label", "The addition can be done with a non-zero label.");
        
            this._id = id;
            this._label = label;
        }
    
        /// <summary>
        /// Initialisation d'une nouvelle instance de la classe <see cref="BusinessInfo"/>.
        /// </summary>
        /// <param name="id">Identifiant unique de l'information métier.</param>
        /// <param name="label">Libellé visuel de l'information métier.</param>
        /// <param name="descriptionParent">La description à laquelle l'information métier est ajoutée.</param>
        public BusinessInfo(Guid id, string label, ElementBaseDescription descriptionParent)
            : this(id, label)
        {
            if (descriptionParent == null)
                throw new ArgumentNullException("descriptionParent", "The addition can be done with a description of not null.");
        
            // Registering with the parent is the last step, so a failed label or parent check
            // leaves the description untouched.
            descriptionParent.AddBusinessInfo(this);
        }
    }
}
