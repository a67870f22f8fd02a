using System;
using System.Reflection;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Les membres d'un type, avec des accès rapides.
    /// </summary>
    public interface ITypeDescriptor
    {
        /// <summary>Le type décrit.</summary>
        Type OwnerType { get; }
        /// <summary>Les membres : champs d'instance, puis descripteurs de propriétés enregistrés.</summary>
        IMemberDescriptor[] MemberDescriptors { get; }
        /// <summary>Indique si un membre de ce nom est décrit.</summary>
        bool ContainsKey(string name);
        /// <summary>Cherche le descripteur d'un membre.</summary>
        bool TryGetDescriptor<TDescriptor>(string name, out TDescriptor descriptor) where TDescriptor : class;
        /// <summary>Enregistre un descripteur.</summary>
        void RegisterDescriptor(IMemberDescriptor descriptor);
        /// <summary>Retourne (en le créant au besoin) le descripteur d'une propriété ; null pour un indexeur.</summary>
        FastPropertyDescriptor GetOrCreateFastPropertyDescriptor(PropertyInfo property);
    }
}
