/*
 * A null data object gets a provider that claims every name and returns null, so substitutions
 * render empty and, in a composite, it shadows providers added before it; any other object is read
 * by reflection.
 */
namespace Limilabs.Templates.Data
{
    class NullDataProvider : Limilabs.Mail.Templates.Data.ITemplateDataProvider
    {
        public object GetValue(string name)
        {
            return null;
        }

        public bool HasValue(string name)
        {
            return true;
        }
    }

    class ReflectorFactory
    {
        public Limilabs.Mail.Templates.Data.ITemplateDataProvider Create(object theObject)
        {
            if (theObject == null)
                return new NullDataProvider();
            return new ReflectionDataProvider(theObject);
        }
    }
}
