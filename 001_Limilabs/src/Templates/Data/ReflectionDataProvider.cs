/*
 * Exposes an object's members as template values through a Reflector; any exception from reading a
 * value is rethrown as a TemplateException with the same message and the original as the inner
 * exception.
 */
using System;
using Limilabs.Infrastructure;

namespace Limilabs.Templates.Data
{
    class ReflectionDataProvider : Limilabs.Mail.Templates.Data.ITemplateDataProvider
    {
        readonly object _object;
        readonly Reflector _reflector;

        public ReflectionDataProvider(object theObject)
        {
            _object = theObject;
            _reflector = new Reflector(_object);
        }

        public object GetValue(string name)
        {
            try
            {
                return _reflector.GetValue(name);
            }
            catch (Exception e)
            {
                throw new Mail.Templates.TemplateException(e.Message, e);
            }
        }

        public bool HasValue(string name)
        {
            return _reflector.HasValue(name);
        }
    }
}
