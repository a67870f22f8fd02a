/*
 * Runs the documents platform connector against a DocumentsPlatformServer on loopback. It
 * registers a fixed identity and an address pointing at that server in the shared factories, adds
 * a small text document, reads it back by the returned id and checks that an unknown id fails.
 * Because the factories are process-wide singletons, the collection attribute keeps this class
 * from running in parallel with other tests in the same collection.
 */
using System;
using System.IO;
using System.Text;
using DocumentsPlatform;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.Data.Documents.Entities;
using Lanlavik.Progiciel.Data.Documents.PlatformAddress;
using Lanlavik.Progiciel.Data.Documents.PlatformConnector;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>The documents platform client against the platform's stand-in on loopback.</summary>
    [Collection("Progiciel shared settings")]
    public class DocumentsPlatformTests
    {
        /// <summary>
        /// A fixed identity the connector obtains once IdentityFactory is given this type.
        /// </summary>
        private sealed class Identity : IIdentity
        {
            public string ClientId => "C42";
            public string UserLogin => "alice";
        }

        private sealed class PlatformAddress : IDocumentPlatformAddress
        {
            /// <summary>
            /// Static because the factory receives only the type and builds its own instance, so
            /// the live server address can reach it only through this field.
            /// </summary>
            internal static string Current;
            public string Address => Current;
        }

        [Fact]
        public void ConnectorStoresADocumentOnThePlatformAndReadsItBack()
        {
            using (var platform = new DocumentsPlatformServer())
            {
                // Set before registering and creating the connector so that it sees the server's
                // current port.
                PlatformAddress.Current = platform.BaseAddress;
                IdentityFactory.Instance.Register<Identity>();
                DocumentPlatformAddressFactory.Instance.Register<PlatformAddress>();
                IDocumentPlatformConnector connector = DocumentPlatformConnectorFactory.Instance.CreateInstance();

                byte[] content = Encoding.UTF8.GetBytes("minutes of the meeting");
                // SizeInBytes is the UTF-8 byte count, 22 for this ASCII text.
                var metadata = new AddDocumentMetadata { DisplayName = "Minutes", TechnicalName = "minutes.txt", Extension = "txt", MimeType = "text/plain", SizeInBytes = (ulong)content.Length };
                // added.Value is the id string the platform returns for the stored document, and
                // GetStream takes it back.
                BusinessResult<string> added = connector.Add(new MemoryStream(content), Guid.NewGuid(), metadata);
                // On failure the assertion shows every violation message.
                Assert.True(added.IsSuccess, added.GetAllViolationMessages());

                BusinessResult<DocumentContent> read = connector.GetStream(added.Value);
                Assert.True(read.IsSuccess, read.GetAllViolationMessages());
                Assert.Equal("Minutes", read.Value.DisplayName);
                Assert.Equal("minutes of the meeting", new StreamReader(read.Value.Stream).ReadToEnd());

                // An id the platform never issued has to come back as a failed result.
                Assert.False(connector.GetStream(Guid.NewGuid().ToString()).IsSuccess);
            }
        }
    }
}
