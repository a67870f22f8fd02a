using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Représente l'état de formatage d'une ExtendedExpander.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormatStateElementBase))]
    [KnownType(typeof(ExtendedExpanderFormatState))]
    public class ExtendedExpanderFormatState : FormatStateElementBase
    {
        /// <summary>
        /// Obtient ou définie si l'expander est ouvert ou fermé.
        /// </summary>
        [DataMember]
        public bool IsExpanded
        {
            get;
            set;
        }

        /// <summary>
        /// Détermine si l'objet spécifié est identique à l'objet actuel.
        /// </summary>
        /// <param name="obj">L'objet à comparer avec l'objet actuel.</param>
        /// <returns>true si l'objet spécifié est égal à l'objet actuel ; sinon, false.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ExtendedExpanderFormatState))
            {
                return false;
            }
            // Both the expanded flag and the Name must match.
            return this.IsExpanded == ((ExtendedExpanderFormatState)obj).IsExpanded && base.Equals(obj);
        }

        /// <summary>
        /// Sert de fonction de hachage pour ce type.
        /// </summary>
        /// <returns>Un code de hachage pour l'instance en cours.</returns>
        public override int GetHashCode()
        {
            // Only the base hash is used. IsExpanded does not change it.
            return base.GetHashCode();
        }
    }
}
