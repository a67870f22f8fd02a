namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Contrat d'une colonne configurable dont l'ordre peut être modifié.
    /// </summary>
    public interface IExtendedDataGridOrderedColumn
    {
        /// <summary>
        /// Ordre de la colonne relativement aux autres.
        /// </summary>
        int Order
        {
            // Position relative to other columns; only the relative order is given meaning here,
            // not a range.
            get;
            // Setting one column does not reorder the others through this contract.
            set;
        }
    }
}
