using System;

namespace Lanlavik.UpdaterService
{
    /// <summary>
    /// A setup that cannot be checked or launched.
    /// </summary>
    [Serializable]
    public class InstallationException : Exception
    {
        public InstallationException(string message)
            : base(message)
        {
        }

        public InstallationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
