using System;
using System.ComponentModel;
using Lanlavik.Data.MetaData;

namespace Lanlavik.Data
{
    /// <summary>
    /// Permet de créer un liste de type primitif TPrimitive en tant que Key,Value
    /// </summary>
    public class PrimitiveEntity<TPrimitive> : IPrimitiveEntityInternal, IPrimitiveEntity
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public PrimitiveEntity()
        {
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public PrimitiveEntity(TPrimitive value)
        {
            Value = value;
        }

        private TPrimitive _value;
        /// <summary>
        /// A new key is generated for each instance, so two entities with equal values still have
        /// different keys.
        /// </summary>
        private readonly Guid _primitiveEntityKey = Guid.NewGuid();

        /// <summary>
        /// Contient la clé de la propriété
        /// </summary>
        [Key]
        [NotifyPropertyChangedOptions(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Guid PrimitiveEntityKey
        {
            get
            {
                return _primitiveEntityKey;
            }
        }

        /// <summary>
        /// Contient la valeur
        /// </summary>
        public TPrimitive Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// The untyped setter casts the value, so a value of another type throws
        /// InvalidCastException. Null throws too when TPrimitive is a non-nullable value type.
        /// </summary>
        object IPrimitiveEntityInternal.Value
        {
            get
            {
                return Value;
            }
            set
            {
                Value = (TPrimitive)value;
            }
        }
    }
}
