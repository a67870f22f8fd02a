using System.Collections;

namespace Lanlavik
{
    /// <summary>
    /// The application's localized strings. An alias makes an id read as another one (set for the current call
    /// from the aliases the client sends).
    /// </summary>
    public sealed class ApplicationResources : ResourcesBase
    {
        internal readonly Hashtable _resourcesAliases = Hashtable.Synchronized(new Hashtable());

        public static ApplicationResources Instance { get; } = new ApplicationResources();

        private ApplicationResources()
        {
        }

        public void SetResourcesAlias(string id, string aliasId)
        {
            Requires.NotNullOrEmpty(id, nameof(id));
            _resourcesAliases[id] = aliasId;
        }

        protected override string ResolveId(string id)
        {
            return id != null && _resourcesAliases[id] is string alias && alias.Length > 0 ? alias : id;
        }
    }
}
