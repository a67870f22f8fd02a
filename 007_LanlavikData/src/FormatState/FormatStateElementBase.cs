using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Représente l'état de formatage d'un élément d'ergonomie.
    /// </summary>
    [DataContract]
    public class FormatStateElementBase
    {
        private string _name;

        /// <summary>
        /// Obtient ou définie le nom de l'élément d'ergonomie.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Détermine si l'objet spécifié est identique à l'objet actuel.
        /// </summary>
        /// <param name="obj">L'objet à comparer avec l'objet actuel.</param>
        /// <returns>true si l'objet spécifié est égal à l'objet actuel ; sinon, false.</returns>
        public override bool Equals(object obj)
        {
            FormatStateElementBase formatState = obj as FormatStateElementBase;
            if (formatState == null)
            {
                return false;
            }
            // Equality is by Name only, with ordinal comparison. Two null names are equal. Any
            // FormatStateElementBase subtype is accepted.
            return String.Equals(this._name, formatState.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Sert de fonction de hachage pour ce type.
        /// </summary>
        /// <returns>Un code de hachage pour l'instance en cours.</returns>
        public override int GetHashCode()
        {
            // Starts from zero and XORs in the Name hash when Name is set.
            int hashcode = 0;
            if (this.Name != null)
            {
                hashcode ^= this.Name.GetHashCode();
            }
            return hashcode;
        }

        /// <summary>
        /// Retourne un clone de l'état de formatage.
        /// </summary>
        /// <returns>Un clone de l'état de formatage.</returns>
        public virtual FormatStateElementBase Clone()
        {
            // Keeps the runtime type but copies only references. Subtypes that own lists override
            // this to copy them.
            return (FormatStateElementBase)this.MemberwiseClone();
        }
    }
}
