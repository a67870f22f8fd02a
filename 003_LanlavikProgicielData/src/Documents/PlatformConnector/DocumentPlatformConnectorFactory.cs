/*
 * Lazily created singleton that builds document platform connectors,
 * DefaultDocumentPlatformConnector unless another type is registered. CreateInstance returns a new
 * connector on each call, while GlobalConnectorInstance builds one on first use and then reuses
 * it. Register discards the shared connector only when the type actually changes, so the next
 * GlobalConnectorInstance call builds the new type. Registering the same type again keeps the
 * shared connector, and connectors already handed out are unaffected.
 */
using System;

namespace Lanlavik.Progiciel.Data.Documents.PlatformConnector
{
    public class DocumentPlatformConnectorFactory
    {
        private static DocumentPlatformConnectorFactory _instance = null;
        private Type _type = typeof(DefaultDocumentPlatformConnector);
        private IDocumentPlatformConnector _globalConnectorInstance = null;

        private DocumentPlatformConnectorFactory()
        {
        }

        public static DocumentPlatformConnectorFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DocumentPlatformConnectorFactory();
                }

                return _instance;
            }
        }

        public IDocumentPlatformConnector CreateInstance()
        {
            return (IDocumentPlatformConnector) Activator.CreateInstance(_type);
        }

        public IDocumentPlatformConnector GlobalConnectorInstance()
        {
            if (_globalConnectorInstance == null)
            {
                _globalConnectorInstance = CreateInstance();
            }

            return _globalConnectorInstance;
        }

        public void Register<T>() where T : IDocumentPlatformConnector
        {
            if (_type != typeof(T))
            {
                _globalConnectorInstance = null;
            }

            _type = typeof(T);
        }
    }
}
