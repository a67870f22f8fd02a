using System;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Accès rapide à un membre (champ ou propriété) d'un type.
    /// </summary>
    public interface IMemberDescriptor
    {
        /// <summary>Nom du membre.</summary>
        string Name { get; }
        /// <summary>Type qui déclare le membre.</summary>
        Type ComponentType { get; }
        /// <summary>Nom complet du type du membre.</summary>
        string TypeFullName { get; }
        /// <summary>Sorte du membre.</summary>
        MemberType MemberType { get; }
        /// <summary>Indique si le membre est copié par les clones et restauré par les sauvegardes.</summary>
        bool IsCloneableOrRestaurable { get; }
        /// <summary>Lit la valeur du membre.</summary>
        object GetValue(object component);
        /// <summary>Écrit la valeur du membre.</summary>
        void SetValue(object component, object value);
        /// <summary>Attributs du membre.</summary>
        object[] GetCustomAttributes(Type attributeType, bool inherit);
    }
}
