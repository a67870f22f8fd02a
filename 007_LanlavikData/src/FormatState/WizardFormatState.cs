using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Classe représentant l'état de format d'une interface utilisateur de type asistant.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<FormatStateElementBase>))]
    [KnownType(typeof(Dictionary<string, System.Collections.Generic.List<FormatStateElementBase>>))]
    [KnownType(typeof(FormatStateElementBase))]
    public class WizardFormatState : FormatStateElementBase
    {
        private Dictionary<string, List<FormatStateElementBase>> _childrenFormatState;

        /// <summary>
        /// Obtient l'état de format des liste par branche.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<FormatStateElementBase>> ChildrenFormatStates
        {
            get
            {
                // Created on demand, so the getter never returns null, even after deserialization,
                // which skips field initialisation.
                if (_childrenFormatState == null)
                {
                    _childrenFormatState = new Dictionary<string, List<FormatStateElementBase>>();
                }
                return _childrenFormatState;
            }
        }

        /// <summary>
        /// Sert de fonction de hachage pour ce type.
        /// </summary>
        /// <returns>Un code de hachage pour l'instance en cours.</returns>
        public override int GetHashCode()
        {
            // Combines the base hash with the number of branches.
            return base.GetHashCode() ^ this.ChildrenFormatStates.Count;
        }

        /// <summary>
        /// Détermine si l'objet spécifié est identique à l'objet actuel.
        /// </summary>
        /// <param name="obj">L'objet à comparer avec l'objet actuel.</param>
        /// <returns>true si l'objet spécifié est égal à l'objet actuel ; sinon, false.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is WizardFormatState))
            {
                return false;
            }
            WizardFormatState formatState = obj as WizardFormatState;
            // Branch counts must match before any branch is compared.
            if (this.ChildrenFormatStates.Count != formatState.ChildrenFormatStates.Count)
            {
                return false;
            }
            foreach (var branch in this.ChildrenFormatStates)
            {
                if (!formatState.ChildrenFormatStates.ContainsKey(branch.Key))
                {
                    return false;
                }
                foreach (var branch2 in formatState.ChildrenFormatStates)
                {
                    // Branches are paired by ordinal key comparison.
                    if (!String.Equals(branch.Key, branch2.Key, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    if (branch.Value != null && branch2.Value != null)
                    {
                        if (branch.Value.Count != branch2.Value.Count)
                        {
                            return false;
                        }
                        foreach (var subFormat in branch.Value)
                        {
                            // Children are matched by Name, not position. With duplicate names,
                            // each is compared to the first same-named child.
                            FormatStateElementBase match = branch2.Value.FirstOrDefault(f => String.Equals(f.Name, subFormat.Name, StringComparison.Ordinal));
                            if (match == null || !subFormat.Equals(match))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // If either list is null, the result is decided here: true only when both
                        // are null.
                        return (branch.Value == branch2.Value);
                    }
                }
            }
            // The last check is Name, compared ordinally by the base class.
            return base.Equals(obj);
        }
    }
}
