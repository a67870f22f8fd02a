using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Représente l'état de formatage d'une ExtendedDataGrid.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<ExtendedDataGridColumnFormatState>))]
    [KnownType(typeof(FormatStateElementBase))]
    public class ExtendedDataGridFormatState : FormatStateElementBase
    {
        /// <summary>
        /// Obtient ou définie la liste des descriptions de groupement de la grille.
        /// </summary>
        [DataMember]
        public List<string> GroupDescriptions
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie l'état de formatage des colonnes de la grille.
        /// </summary>
        [DataMember]
        public List<ExtendedDataGridColumnFormatState> ColumnFormatStates
        {
            get;
            set;
        }

        /// <summary>
        /// Initialise une nouvelle instance de l'objet <see cref="ExtendedDataGridFormatState"/>
        /// </summary>
        public ExtendedDataGridFormatState()
            : base()
        {
            // Only the column list is created. GroupDescriptions starts null, and deserialization
            // bypasses this constructor, so both come from the stored data.
            this.ColumnFormatStates = new List<ExtendedDataGridColumnFormatState>();
        }

        /// <summary>
        /// Détermine si l'objet spécifié est identique à l'objet actuel.
        /// </summary>
        /// <param name="obj">L'objet à comparer avec l'objet actuel.</param>
        /// <returns>true si l'objet spécifié est égal à l'objet actuel ; sinon, false.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ExtendedDataGridFormatState))
            {
                return false;
            }
            else
            {
                ExtendedDataGridFormatState formatState = obj as ExtendedDataGridFormatState;
                // First, look for group differences
                if ((GroupDescriptions == null && formatState.GroupDescriptions != null) ||
                    (GroupDescriptions != null && formatState.GroupDescriptions == null) )
                {
                    return false;
                }
                if (GroupDescriptions != null && formatState.GroupDescriptions != null)
                {
                    if (GroupDescriptions.Count != formatState.GroupDescriptions.Count)
                    {
                        return false;
                    }

                    // Groups are compared in order, by ordinal string equality. A null entry in
                    // this list throws NullReferenceException.
                    for (int i = 0; i < GroupDescriptions.Count; i++)
                    {
                        if (!(GroupDescriptions[i].Equals(formatState.GroupDescriptions[i])))
                        {
                            return false;
                        }
                    }
                    
                }
                if (this.ColumnFormatStates.Count == formatState.ColumnFormatStates.Count)
                {
                    ExtendedDataGridColumnFormatState match = null;
                    foreach (var columnformat in this.ColumnFormatStates)
                    {
                        // Columns are matched by Name, so column order in the list does not
                        // matter. Order is compared through each column's Order property.
                        match = formatState.ColumnFormatStates.FirstOrDefault(fs => String.Equals(fs.Name, columnformat.Name, StringComparison.Ordinal));
                        if (match == null || !columnformat.Equals(match))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            // Name is compared last, by the base class.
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
            // base.Clone uses MemberwiseClone, so the runtime type is kept, including
            // DisplayDataItemsControlFormatState. GroupDescriptions is copied into a new list
            // when it is set.
            ExtendedDataGridFormatState clone = (ExtendedDataGridFormatState)base.Clone();
            clone.GroupDescriptions = this.GroupDescriptions == null ? null : new List<string>(this.GroupDescriptions);
            clone.ColumnFormatStates = new List<ExtendedDataGridColumnFormatState>();
            foreach (var subFormatState in this.ColumnFormatStates)
            {
                // Each column is copied, so changing a column in the clone leaves the source
                // unchanged.
                clone.ColumnFormatStates.Add((ExtendedDataGridColumnFormatState)subFormatState.Clone());
            }
            return clone;
        }
    }
}
