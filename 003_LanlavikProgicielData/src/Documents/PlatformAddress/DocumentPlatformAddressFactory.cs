/*
 * Lazily created singleton that remembers one registered IDocumentPlatformAddress type and builds
 * a new instance of it on each CreateInstance call, using the type's public parameterless
 * constructor. Register must run before CreateInstance, because with no type set
 * Activator.CreateInstance throws ArgumentNullException.
 */
using System;

namespace Lanlavik.Progiciel.Data.Documents.PlatformAddress
{
    public class DocumentPlatformAddressFactory
    {
        private static DocumentPlatformAddressFactory _instance = null;
        private Type _type;

        private DocumentPlatformAddressFactory()
        {
        }

        public static DocumentPlatformAddressFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DocumentPlatformAddressFactory();
                }

                return _instance;
            }
        }

        internal IDocumentPlatformAddress CreateInstance()
        {
            return (IDocumentPlatformAddress)Activator.CreateInstance(_type);
        }

        internal void Register<T>()
            where T : IDocumentPlatformAddress
        {
            _type = typeof(T);
        }
    }
}
