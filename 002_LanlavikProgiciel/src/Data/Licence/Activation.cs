using System;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Activité d'une machine pour la connexion à la base de licence
    /// </summary>
    [Serializable]
    public class Activation
    {
        /// <summary>
        /// Both versions are normalized by the setters, so stored values are always the result of
        /// GetCompleteVersion.
        /// </summary>
        private System.Version _version;
        private System.Version _maxAuthorizedVersion;

        /// <summary>
        /// Date de l'activation
        /// </summary>
        public DateTime Date { get; internal set; }
        /// <summary>
        /// Application à l'origine de l'activation
        /// </summary>
        public string Application { get; internal set; }
        /// <summary>
        /// Version de l'application à l'origine de l'activation
        /// </summary>
        public System.Version Version
        {
            get { return _version; }
            // The getter returns the normalized value, not necessarily the instance that was
            // assigned.
            internal set { _version = Lanlavik.VersionUtils.GetCompleteVersion(value); }
        }
        /// <summary>
        /// Version MAX de l'application à l'origine de l'activation
        /// </summary>
        public System.Version MaxAuthorizedVersion
        {
            get { return _maxAuthorizedVersion; }
            internal set { _maxAuthorizedVersion = VersionUtils.GetCompleteVersion(value); }
        }
        /// <summary>
        /// Identifiant unique de la machine qui a effectué l'activation
        /// </summary>
        public Guid MachineId { get; internal set; }
    }
}
