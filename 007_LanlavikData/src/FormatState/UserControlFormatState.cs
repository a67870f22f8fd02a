using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Format state of an UserControl.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormatStateElementBase))]
    [KnownType(typeof(ContentControlFormatState))]
    [KnownType(typeof(UserControlFormatState))]
    public class UserControlFormatState : ContentControlFormatState
    {
        /// <summary>
        /// Retourne un clone de l'état de formatage.
        /// </summary>
        /// <returns>Un clone de l'état de formatage.</returns>
        public override FormatStateElementBase Clone()
        {
            // Overridden so the clone keeps the UserControlFormatState type, which the base Clone
            // would replace with ContentControlFormatState.
            UserControlFormatState clone = new UserControlFormatState();
            clone.Name = this.Name;
            clone.ChildrenFormatState = new System.Collections.Generic.List<FormatStateElementBase>();
            foreach (var subFormatState in this.ChildrenFormatState ?? new System.Collections.Generic.List<FormatStateElementBase>())
            {
                clone.ChildrenFormatState.Add(subFormatState.Clone());
            }
            return clone;
        }
    }
}
