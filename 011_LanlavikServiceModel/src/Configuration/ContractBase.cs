/*
 * Immutable base for a configured contract: it stores the name and implementation type name given
 * at construction, and each subclass reports the protocol type it belongs to.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    internal abstract class ContractBase
    {
        public abstract Lanlavik.ServiceModel.Configuration.Internal.ProtocolType ProtocolType { get; }

        public string Name => _name;

        public string ImplementationType => _implementationType;

        protected readonly string _name = string.Empty;
        protected readonly string _implementationType = string.Empty;

        #region Constructor

        internal ContractBase(string name, string implementationType)
        {
            _name = name;
            _implementationType = implementationType;
        }
        #endregion Constructor
    }
}
