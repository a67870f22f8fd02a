namespace Lanlavik.Data
{
    /// <summary>
    /// Objet qui donne les valeurs par défaut de ses vues enfants.
    /// </summary>
    public interface IContainerDefaultValuesObject
    {
        void ViewChanged(EditableAdapterBase view);
    }
}
