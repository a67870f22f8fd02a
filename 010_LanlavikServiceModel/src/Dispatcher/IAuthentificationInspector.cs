namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>A message inspector that checks tokens and is told which actions are anonymous.</summary>
    public interface IAuthentificationInspector
    {
        void AddAnonymous(string action);
    }
}
