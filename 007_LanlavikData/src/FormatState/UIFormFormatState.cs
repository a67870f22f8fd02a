using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Classe représentant l'état de format d'une fenêtre.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormatStateElementBase))]
    [KnownType(typeof(UIFormFormatState))]
    public class UIFormFormatState : FormatStateElementBase
    {
        /// <summary>
        /// Enumeration pour le WindowState.
        /// </summary>
        public enum WindowStateEnum
        {
            /// <summary>
            /// Normal WindowState.
            /// </summary>
            Normal,
            /// <summary>
            /// Maximized WindowState.
            /// </summary>
            Maximized,
            /// <summary>
            /// Minimized WindowState.
            /// </summary>
            Minimized
        } 

        /// <summary>
        /// Obtient ou définie le type d'affichage courant.
        /// </summary>
        [DataMember]
        public string CurrentDisplayDataMode
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie la taille horizontale.
        /// </summary>
        [DataMember]
        public double Width
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie la taille verticale.
        /// </summary>
        [DataMember]
        public double Height
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the window state.
        /// </summary>
        [DataMember]
        public WindowStateEnum WindowState
        {
            // Stored by enum member name, so renaming Normal, Maximized or Minimized stops older
            // saved states from loading.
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
            if (obj is UIFormFormatState)
            {
                UIFormFormatState formatState = obj as UIFormFormatState;
                // NaN == NaN is false, so a NaN Width or Height on both sides is treated as equal
                // explicitly. Name is compared first, by the base class.
                return base.Equals(obj) &&
                      String.Equals(this.CurrentDisplayDataMode, (obj as UIFormFormatState).CurrentDisplayDataMode, StringComparison.Ordinal) &&
                      (this.Width == formatState.Width || (Double.IsNaN(this.Width) && Double.IsNaN(formatState.Width))) &&
                      (this.Height == formatState.Height || (Double.IsNaN(this.Height) && Double.IsNaN(formatState.Height))) &&
                      this.WindowState == formatState.WindowState;
            }
            // Any other type, including null, is unequal.
            return false;
        }

        /// <summary>
        /// Sert de fonction de hachage pour ce type.
        /// </summary>
        /// <returns>Un code de hachage pour l'instance en cours.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
