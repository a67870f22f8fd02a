/*
 * Lazily created singleton holding one registered IDocumentViewerAddress type; each CreateInstance
 * call builds a new instance through the type's public parameterless constructor. Register must
 * come first, because with no type set Activator.CreateInstance throws ArgumentNullException.
 */
using System;

namespace Lanlavik.Progiciel.Data.Documents.ViewerAddress
{
    public class DocumentViewerAddressFactory
    {
        private static DocumentViewerAddressFactory _instance = null;
        private Type _type;

        private DocumentViewerAddressFactory()
        {
        }

        public static DocumentViewerAddressFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DocumentViewerAddressFactory();
                }

                return _instance;
            }
        }

        internal IDocumentViewerAddress CreateInstance()
        {
            return (IDocumentViewerAddress)Activator.CreateInstance(_type);
        }

        internal void Register<T>()
            where T : IDocumentViewerAddress
        {
            _type = typeof(T);
        }
    }
}
