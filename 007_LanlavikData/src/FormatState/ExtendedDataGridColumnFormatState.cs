using System;
using System.ComponentModel;
using System.Runtime.Serialization;
namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Représente l'état de formatage d'une colonne d'une ExtendedDataGrid.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormatStateElementBase))]
    [KnownType(typeof(ExtendedDataGridColumnFormatState))]
    public class ExtendedDataGridColumnFormatState : FormatStateElementBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The setter raises no PropertyChanged.
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// Obtient ou définie l'indicateur de visibilité de la colonne.
        /// </summary>
        [DataMember]
        public bool IsVisible
        {
            get { return _isVisible; }
            set 
            { 
            _isVisible = value;
            }
        }

        /// <summary>
        /// Obtient ou définie la largeur de la colonne.
        /// </summary>
        [DataMember]
        public double Width
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie l'ordre de la colonne.
        /// </summary>
        [DataMember]
        public int Order
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie la direction de tri de la colonne.
        /// </summary>
        [DataMember]
        public ListSortDirection? SortDirection
        {
            // Nullable. In Equals, null matches only null.
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie technical indicator for sort order.
        /// </summary>
        [DataMember]
        public int SortOrder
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
            if (!(obj is ExtendedDataGridColumnFormatState))
            {
                return false;
            }
            ExtendedDataGridColumnFormatState formatState = (ExtendedDataGridColumnFormatState)obj;
            // All layout fields and the Name must match.
            return (this.IsVisible == formatState.IsVisible &&
            this.Width == formatState.Width &&
            this.Order == formatState.Order &&
            this.SortOrder == formatState.SortOrder &&
            this.SortDirection == formatState.SortDirection &&
            base.Equals(obj));
        }

        /// <summary>
        /// Sert de fonction de hachage pour ce type.
        /// </summary>
        /// <returns>Un code de hachage pour l'instance en cours.</returns>
        public override int GetHashCode()
        {
            // Only the base hash is used. The fields compared in Equals do not change it.
            return base.GetHashCode();
        }

        /// <summary>
        /// PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if(this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Class representing sorted column in a grid.
    /// Implements <see cref="IExtendedDataGridOrderedColumn"/> interface.
    /// </summary>
    public sealed class SortedColumn : IExtendedDataGridOrderedColumn
    {
        /// <summary>
        /// Gets or sets column name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets direction.
        /// </summary>
        public SortDirection Direction
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets order among other sorted columns.
        /// </summary>
        public int SortOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit implementation: Order and SortOrder read and write the same value.
        /// </summary>
        int IExtendedDataGridOrderedColumn.Order
        {
            get { return this.SortOrder; }
            set { this.SortOrder = value; }
        }
    }

    /// <summary>
    /// Class representing a column that can be grouped.
    /// Implements <see cref="IExtendedDataGridOrderedColumn"/> interface.
    /// </summary>
    public class GroupedColumn : IExtendedDataGridOrderedColumn
    {
        /// <summary>
        /// Gets or sets column name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the property to group by.
        /// </summary>
        public object LongHeader
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets order among other grouped columns.
        /// </summary>
        public int Order
        {
            get;
            set;
        }

        /// <summary>
        /// The interface Order forwards to the public Order, so both give the same value.
        /// </summary>
        int IExtendedDataGridOrderedColumn.Order
        {
            get { return this.Order; }
            set { this.Order = value; }
        }
    }
}
