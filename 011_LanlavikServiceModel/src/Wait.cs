namespace Lanlavik.ServiceModel
{
    /// <summary>A wait indicator that a client application may show while a call is retried.</summary>
    public interface IWaitService
    {
        void EnableWaitStatus();

        void ShowWaitStatus();

        void DisableWaitStatus();
    }

    /// <summary>Holds the wait indicator of the process; none unless the application sets one.</summary>
    public static class Wait
    {
        public static IWaitService DefaultWaitService { get; set; }
    }
}
