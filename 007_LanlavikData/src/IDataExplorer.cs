namespace Lanlavik.Data
{
    /// <summary>
    /// Parcourt des données pour un affichage.
    /// </summary>
    public interface IDataExplorer
    {
        void NeedIteration(object sender, NeedIterationEventArgs e);
        void GetData(object sender, GetDataEventArgs e);
        void GetDisplayFormat(object sender, GetDisplayFormatEventArgs e);
    }
}
