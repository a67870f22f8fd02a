namespace Lanlavik.Data
{
    /// <summary>
    /// État interne d'ajout d'une liste de vues.
    /// </summary>
    internal interface IListViewBaseInternal
    {
        void OnCreated();
        bool IsAddingNew { get; }
        object AddingNewView { get; }
        ListViewAddState? AddingState { get; }
    }
}
