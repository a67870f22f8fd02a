using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Deployment
{
    /// <summary>
    /// Kind of patch error
    /// </summary>
    [DataContract(Namespace = "Lanlavik.Progiciel.Deployment.Patch.Utils")]
    public enum PatchErrorType
    {
        /// <summary>
        /// Generic error
        /// </summary>
        Generic,
        /// <summary>
        /// Application error
        /// </summary>
        Application,
        /// <summary>
        /// Application success
        /// </summary>
        ApplicationSuccess
    }
}
