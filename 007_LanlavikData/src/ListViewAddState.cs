namespace Lanlavik.Data
{
    /// <summary>
    /// The list view is adding an item or not
    /// </summary>
    public enum ListViewAddState
    {
        /// <summary>
        /// Adding the item
        /// </summary>
        Adding = 0,

        /// <summary>
        /// The item is added
        /// </summary>
        Added = 1,
    }
}
