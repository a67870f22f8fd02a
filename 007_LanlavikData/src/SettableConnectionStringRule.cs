using System.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// /!\ Warning: to be use only for tests !
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SettableConnectionStringRule : ConnectionStringRuleBase
    {
        private readonly string _currentConnectionString;
        
        /// <summary>
        /// /!\ Warning: to be use only for tests !
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SettableConnectionStringRule(string connectionString)
        {
            _currentConnectionString = connectionString;
        }

        public override string GetConnectionString(ConnectionType connectionType)
        {
            // Returns the same string for every connection type.
            return _currentConnectionString;
        }
    }
}
