/*
 * Chooses the document platform base address from the runtime environment. Preproduction is tested
 * first, so it wins if both flags are set; any other environment gets the production address.
 */
using Lanlavik.Progiciel.Configuration;

namespace Lanlavik.Progiciel.Data.Documents.PlatformAddress
{
    internal class ClientDocumentPlatformAddressProvider : IDocumentPlatformAddress
    {
        public string Address
        {
            get
            {
                if (RuntimeEnvironmentHelper.IsPreProductionEnvironment)
                    return @"https://documents-preprod.example";
                if (RuntimeEnvironmentHelper.IsTestEnvironment)
                    return @"https://documents-test.example";
                return @"https://documents-prod.example";
            }
        }
    }
}
