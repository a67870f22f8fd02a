/*
 * Reads the WCF service model section group and client section from a config file once per path,
 * keeps them in the process-wide MemoryCache, and returns the cached objects on later calls. Each
 * cache entry also stores a snapshot of every client endpoint as it was first read. Each time
 * ClientSection is read, endpoints that have a snapshot get their binding, behavior, contract and
 * headers copied back from it, and usually their address too. This undoes changes made to the
 * shared section objects since they were loaded. GetClientSection and GetServiceModelSectionGroup
 * both go through GetEntry.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel.Configuration;
using Lanlavik.Configuration.Internal.ConfigFile;
using Lanlavik.Diagnostics;
using Lanlavik.Runtime;
using System.ServiceModel.Description;
using System.Linq;
using System.ServiceModel.Channels;

using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Helper;
using System.Runtime.Caching;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	internal static class ClientConfigurationSectionCache
	{
        private const string SVCMODEL_CLIENTCONFIGSECTIONCACHE_BASEKEY = "ZALNETRO.SERVICEMODEL/ClientConfigurationSectionCache";
        /// <summary>
        /// One lock is shared by every path, so a file is read at most once even when several
        /// threads ask for it at the same time.
        /// </summary>
        private static readonly object _loadConfigLock = new object();

		internal static ClientSection GetClientSection(string wcfFilePath)
		{
            ClientConfigurationSectionCacheEntry entry = ClientConfigurationSectionCache.GetEntry(wcfFilePath);
			return entry.ClientSection;
		}

		internal static ServiceModelSectionGroup GetServiceModelSectionGroup(string wcfFilePath)
		{
            ClientConfigurationSectionCacheEntry entry = ClientConfigurationSectionCache.GetEntry(wcfFilePath);
			return entry.ServiceModelSectionGroup;
		}

		internal static ClientConfigurationSectionCacheEntry GetEntry(string wcfFilePath)
		{
            Requires.NotNull(wcfFilePath, "wcfFilePath");

            // The lock is static across all types, but a single thread reader will not be significantly different than per type (static) lock.
			lock (_loadConfigLock)
			{
                // The key is the base key, ":" and the path exactly as passed, so two different
                // strings for the same file give two separate entries.
                string key = string.Concat(SVCMODEL_CLIENTCONFIGSECTIONCACHE_BASEKEY, ":", wcfFilePath);
                ClientConfigurationSectionCacheEntry entry = MemoryCache.Default[key] as ClientConfigurationSectionCacheEntry;
                if (entry == null)
				{
					ServiceModelSectionGroup serviceModelSectionGroup;
					ClientSection clientSection;
                    WcfClientConfiguration.GetClientSectionFromConfigurationFile(wcfFilePath, out serviceModelSectionGroup, out clientSection);
                    entry = new ClientConfigurationSectionCacheEntry(wcfFilePath, serviceModelSectionGroup, clientSection);
                    // NotRemovable keeps MemoryCache from evicting the entry under memory
                    // pressure, and the default policy sets no expiration, so the entry stays
                    // until it is removed explicitly.
                    CacheItemPolicy policy = new CacheItemPolicy();
                    policy.Priority = CacheItemPriority.NotRemovable;
                    MemoryCache.Default.Set(key, entry, policy);
					return entry;
				}
                else
                {
					return entry;
				}
			}
		}
	}

    internal class ClientConfigurationSectionCacheEntry
    {
        /// <summary>
        /// Snapshot of each endpoint, keyed by endpoint name and taken once in the ClientSection
        /// setter. If two endpoints share a name, only the first is stored.
        /// </summary>
        private readonly Dictionary<string, ChannelEndpointElement> _cacheChannelEndPointElementCollection = new Dictionary<string, ChannelEndpointElement>();
        private readonly string _wcfConfigFilePath;
        /// <summary>
        /// Returned as loaded; the restore done by ClientSection does not apply to this group.
        /// </summary>
        internal readonly ServiceModelSectionGroup ServiceModelSectionGroup;
        private ClientSection _clientSection;
        // Renew modified endpoints from cache.
        internal ClientSection ClientSection {
            get
            {
                // Restoring happens on every read, so edits made by one caller to the returned
                // section do not carry over to the next read of an endpoint that has a snapshot.
                if (_clientSection != null && _cacheChannelEndPointElementCollection != null && _cacheChannelEndPointElementCollection.Any())
                {
                    foreach (ChannelEndpointElement item in _clientSection.Endpoints)
                    {
                        if (_cacheChannelEndPointElementCollection.ContainsKey(item.Name))
                        {
                            ChannelEndpointElement channelEndpointElement = _cacheChannelEndPointElementCollection[item.Name];
                            item.BehaviorConfiguration = channelEndpointElement.BehaviorConfiguration;
                            item.Binding = channelEndpointElement.Binding;
                            item.BindingConfiguration = channelEndpointElement.BindingConfiguration;
                            item.Contract = channelEndpointElement.Contract;
                            item.Headers.Headers = channelEndpointElement.Headers.Headers;
                            // special case for httpFactory endpoint, add channelEndpointElement.Address can change address
                            // Mono gives a null header collection to an endpoint without headers.
                            if (!(item.Headers.Headers?.Count > 0) || item.Headers.Headers[0].Name != "RequestAppDirectory")
                            {
                                // The address is restored only when the endpoint has no headers or
                                // its first header is not named "RequestAppDirectory". Endpoints
                                // with that header keep whatever address was last set on them.
                                item.Address = channelEndpointElement.Address; //Clone Endpoint
                            }
                        }
                    }
                }
                return _clientSection;
            }
            private set
            {
                // Expects a non-null section because its Endpoints are enumerated right away.
                _clientSection = value;
                // consevation empreinte endpoint obj.
                foreach (ChannelEndpointElement item in value.Endpoints)
                {
                    if (!_cacheChannelEndPointElementCollection.ContainsKey(item.Name))
                    {
                        // The snapshot is a separate element, so later edits to the section's
                        // element leave the stored values as they were first read.
                        ChannelEndpointElement channelEndpointElement = new ChannelEndpointElement();
                        channelEndpointElement.Address = item.Address;
                        channelEndpointElement.BehaviorConfiguration = item.BehaviorConfiguration;
                        channelEndpointElement.Binding = item.Binding;
                        channelEndpointElement.BindingConfiguration = item.BindingConfiguration;
                        channelEndpointElement.Contract = item.Contract;
                        channelEndpointElement.Headers.Headers = item.Headers.Headers;
                        _cacheChannelEndPointElementCollection.Add(item.Name, channelEndpointElement);
                    }
                }
            }
        }

        public ClientConfigurationSectionCacheEntry(string wcfFilePath, ServiceModelSectionGroup serviceModelConfigSectionGroup, ClientSection clientSection)
        {
            this._wcfConfigFilePath = wcfFilePath;
            this.ServiceModelSectionGroup = serviceModelConfigSectionGroup;
            // This assignment goes through the private setter, so the snapshot is taken at
            // construction.
            this.ClientSection = clientSection;
        }
    }
}
