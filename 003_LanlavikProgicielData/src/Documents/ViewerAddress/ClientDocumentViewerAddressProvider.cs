/*
 * Chooses the document viewer application address from the runtime environment, using the same
 * hosts as the platform address provider. Preproduction is tested before test, and any other
 * environment gets production.
 */
using Lanlavik.Progiciel.Configuration;

namespace Lanlavik.Progiciel.Data.Documents.ViewerAddress
{
    internal class ClientDocumentViewerAddressProvider : IDocumentViewerAddress
    {
        public string Address
        {
            get
            {
                if (RuntimeEnvironmentHelper.IsPreProductionEnvironment)
                    return @"https://documents-preprod.example/is-pfd/viewer-app";
                if (RuntimeEnvironmentHelper.IsTestEnvironment)
                    return @"https://documents-test.example/is-pfd/viewer-app";
                return @"https://documents-prod.example/is-pfd/viewer-app";
            }
        }
    }
}
