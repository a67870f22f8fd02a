namespace Lanlavik.Data.MetaData
{
    /// <summary>
    /// Provider interface implemented by object enclosing TypeMetaData.
    /// </summary>
    internal interface ITypeMetaDataProvider
    {
        /// <summary>
        /// Gets MetaData instance.
        /// </summary>
        EditableAdapterMetaData MetaData
        {
            // Read-only: a provider exposes its metadata but never replaces it.
            get;
        }
    }
}
