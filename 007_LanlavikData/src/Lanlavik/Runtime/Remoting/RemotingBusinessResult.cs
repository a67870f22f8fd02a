using System;
using System.Collections.Generic;

namespace Lanlavik.Runtime.Remoting
{
    /// <summary>
    /// Niveau d'une violation transportée par remoting.
    /// </summary>
    [Serializable]
    public enum RemotingBusinessViolationLevel
    {
        /// <summary>Erreur.</summary>
        Error,
        /// <summary>Avertissement.</summary>
        Warning,
    }

    /// <summary>
    /// Violation transportée par remoting.
    /// </summary>
    [Serializable]
    public class RemotingBusinessViolation
    {
        /// <summary>Code d'erreur métier.</summary>
        public int ErrorKind { get; set; }
        /// <summary>Niveau.</summary>
        public RemotingBusinessViolationLevel Level { get; set; }
        /// <summary>Message.</summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Résultat métier transporté par remoting.
    /// </summary>
    [Serializable]
    public class RemotingBusinessResult
    {
        private readonly List<RemotingBusinessViolation> _violations = new List<RemotingBusinessViolation>();

        /// <summary>Les violations.</summary>
        public List<RemotingBusinessViolation> Violations
        {
            get { return _violations; }
        }
    }
}
