using System;
using System.Data;
using Lanlavik.ComponentModel;
using System.ComponentModel;

namespace Lanlavik.Data
{
	/// <summary>
	/// Support pour la description des propriétés des browsers de données
	/// </summary>
	public class PropertyDescriptorDataBrowser : PropertyDescriptor
	{
        /// <summary>
        /// Must also implement IDataRecord: every value and type lookup casts it to that interface.
        /// </summary>
        private IDataBrowser _owner;

        /// <summary>
        /// Constructeur de PropertyDescriptorDataBrowser
        /// </summary>
        /// <param name="owner">Owner, doit impérativement implémenter IDataRecord</param>
        /// <param name="name">Nom du descriptor</param>
        public PropertyDescriptorDataBrowser(IDataBrowser owner, string name) : base(name, null)
		{
			Owner = owner;
		}

        /// <summary>
        /// Indique que cette propriété est en lecture-seule
        /// </summary>
        public override bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Retourne False
        /// </summary>
        /// <param name="component">object sur lequel on teste la méthode</param>
        /// <returns>Cette méthode retourne toujours False</returns>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Retourne le type de l'object
        /// </summary>
        public override Type ComponentType
        {
            // Components are row indexes, which is why GetValue casts the component to int.
            get { return typeof(int); } 
        }

        /// <summary>
        /// Retourne la valeure du DataBrowser sur le composant courant
        /// </summary>
        /// <param name="component">object dont on veut extraire la valeure suivant cette propriété</param>
        public override object GetValue(object component)
        {
            // Resolves the field ordinal lazily, on first use, rather than in the constructor.
            this.Initialize();
            // Moves the owner's cursor to the requested row, so reading a value changes the
            // browser's current position as a side effect.
            _owner.GotoRow((int)component);
            return ((IDataRecord)_owner).GetValue(_fieldIndex);
        }

        /// <summary>
        /// Cette méthode n'est jamais appelée car on est en read-only
        /// </summary>
        /// <param name="component">object sur lequel on veut affecter la valeure</param>
        /// <param name="value">valeure à affecter</param>
        public override void SetValue(object component, object value)
        {
            // Properties are read-only, so writing is rejected instead of silently ignored.
            throw new NotSupportedException("PropertyDescriptorDataBrowser.SetValue");
        }

        /// <summary>
        /// Cette méthode n'est jamais appelée car on ne peut pas supprimé de colonne du DataBrowser
        /// </summary>
        /// <param name="component">object sur lequel on appelle la méthode</param>
        public override void ResetValue(object component)
        {
            throw new NotSupportedException("PropertyDescriptorDataBrowser.ResetValue");
        }

        /// <summary>
        /// Retourne le type de cette propriété
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                // The field type comes from the owner's record, so the owner must already know its
                // columns when this is first read.
                this.Initialize();
                return ((IDataRecord)_owner).GetFieldType(_fieldIndex);
            }
        }

        /// <summary>
        /// Cette méthode n'est jamais appelée car la propriété est read-only
        /// </summary>
        /// <param name="component">object sur lequel on appelle la méthode</param>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

		/// <summary>Gets the Owner property.</summary>
		protected IDataBrowser Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}
        
        private bool _initialized = false;

        /// <summary>Gets the Index property.</summary>
        protected int FieldIndex
        {
            get { return _fieldIndex; }
            set { _fieldIndex = value; }
        }

        /// <summary>
        /// -1 until InitializeInternal looks up the ordinal by this descriptor's name.
        /// </summary>
        private int _fieldIndex = -1;

        /// <summary>
        /// Initialisation overridable
        /// </summary>
        virtual protected void InitializeInternal()
        {
            // GetOrdinal is called with the descriptor name, so the name must match a column of
            // the owner.
            _fieldIndex = ((IDataRecord)Owner).GetOrdinal(this.Name);
        }

        /// <summary>
        /// Déinitialisation overridable
        /// </summary>
        virtual protected void UninitializeInternal()
        {
        }

        /// <summary>
        /// Déinitialisation
        /// </summary>
        protected void Uninitialize()
        {
            // Runs the teardown only after a successful initialization, so calling it twice is
            // harmless.
            if (_initialized)
            {
                this.UninitializeInternal();
                _initialized = false;
            }
        }

        /// <summary>
        /// Initialisation
        /// </summary>
        protected void Initialize()
        {
            // Marks as initialized only after InitializeInternal returns, so if it throws, the
            // next access tries again.
            if (!_initialized)
            {
                this.InitializeInternal();
                _initialized = true;
            }
        }
	}
}
