using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Représente l'état de formatage d'un contrôle UIContentControl
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormatStateElementBase))]
    [KnownType(typeof(ContentControlFormatState))]
    public class ContentControlFormatState : FormatStateElementBase
    {
        /// <summary>
        /// Obtient ou définie la liste des états d'éléments internes ajoutées à cet objet (utilisé pour la sérialisation).
        /// </summary>
        [DataMember]
        public List<FormatStateElementBase> ChildrenFormatState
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
            if (!(obj is ContentControlFormatState))
            {
                return false;
            }
            ContentControlFormatState formatState = obj as ContentControlFormatState;
            // Equals needs ChildrenFormatState non-null on both sides, because it is never created
            // here.
            if (this.ChildrenFormatState.Count != formatState.ChildrenFormatState.Count)
            {
                return false;
            }
            foreach (var subFormat in this.ChildrenFormatState)
            {
                foreach (var subFormat2 in formatState.ChildrenFormatState)
                {
                    // Children are paired by Name, ignoring order. Every same-named pair must be
                    // equal.
                    if (String.Equals(subFormat.Name, subFormat2.Name, StringComparison.Ordinal))
                    {
                        if (!subFormat.Equals(subFormat2))
                        {
                            return false;
                        }
                    }
                }
            }
            // The last check is Name, compared by the base class.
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

        /// <summary>
        /// Retourne un clone de l'état de formatage.
        /// </summary>
        /// <returns>Un clone de l'état de formatage.</returns>
        public override FormatStateElementBase Clone()
        {
            // Builds a new instance rather than calling MemberwiseClone. Only Name and the
            // children are carried over, and the result is always ContentControlFormatState.
            ContentControlFormatState clone = new ContentControlFormatState();
            clone.Name = this.Name;
            clone.ChildrenFormatState = new List<FormatStateElementBase>();
            foreach (var subFormatState in this.ChildrenFormatState ?? new List<FormatStateElementBase>())
            {
                // Children are cloned through their own overrides.
                clone.ChildrenFormatState.Add(subFormatState.Clone());
            }
            return clone;
        }
    }
}
