/*
 * Combines several data providers into one lookup where the provider added last wins: both lookups
 * walk a reversed copy of the list and stop at the first provider that has the name. Add, Remove
 * and Clear return the composite itself so calls can be chained.
 */
using System.Collections.Generic;

namespace Limilabs.Mail.Templates.Data
{
    class CompositeDataProvider : ITemplateDataProvider
    {
        readonly List<ITemplateDataProvider> _providers = new List<ITemplateDataProvider>();

        public object GetValue(string name)
        {
            foreach (var p in ReversedProviders())
            {
                if (p.HasValue(name))
                    return p.GetValue(name);
            }

            // Reached only when no provider has the name, which includes an empty list.
            throw new TemplateException(string.Format("'{0}' was not found", name));
        }

        public bool HasValue(string name)
        {
            foreach (var p in ReversedProviders())
            {
                if (p.HasValue(name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A reversed copy lets lookups scan newest first without reordering _providers itself.
        /// </summary>
        List<ITemplateDataProvider> ReversedProviders()
        {
            var copy = new List<ITemplateDataProvider>(_providers);
            copy.Reverse();
            return copy;
        }

        public CompositeDataProvider Add(ITemplateDataProvider dataProvider)
        {
            _providers.Add(dataProvider);
            return this;
        }

        public CompositeDataProvider Remove(ITemplateDataProvider dataProvider)
        {
            _providers.Remove(dataProvider);
            return this;
        }

        public CompositeDataProvider Clear()
        {
            _providers.Clear();
            return this;
        }
    }
}
