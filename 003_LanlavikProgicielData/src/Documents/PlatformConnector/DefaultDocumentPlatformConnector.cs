/*
 * Connects the application to the document platform: adding files or URLs, updating documents,
 * resolving a reference to its URL and downloading its content. Each public operation resolves the
 * client id, either explicit or taken from the current identity, and the user login, then calls
 * the IDocumentApiCaller and blocks on its task. It traces any violations and returns the
 * BusinessResult instead of throwing for business errors. GetStream chains GetUrl and a download
 * and merges both results. The identity and platform address come from their factories at
 * construction, so those factories need types registered beforehand.
 */
using System;
using System.Globalization;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Diagnostics;
using static Lanlavik.FrameworkResources;
using Lanlavik.IO;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.Data.Documents.Entities;
using Lanlavik.Progiciel.Data.Documents.PlatformAddress;
using System.IO;
using System.Threading.Tasks;

namespace Lanlavik.Progiciel.Data.Documents.PlatformConnector
{
    internal class DefaultDocumentPlatformConnector : IDocumentPlatformConnector
    {
        private readonly IIdentity _identity;
        private readonly IDocumentPlatformAddress _documentPlatformAddress;
        private readonly bool _presentDocumentAsExternal = false;
        /// <summary>
        /// Every platform request goes through this caller; the public constructors build one bound
        /// to the resolved platform address.
        /// </summary>
        private readonly IDocumentApiCaller _documentApiCaller = null;

        public DefaultDocumentPlatformConnector()
        {
            _presentDocumentAsExternal = false;
            _identity = IdentityFactory.Instance.CreateInstance();
            _documentPlatformAddress = DocumentPlatformAddressFactory.Instance.CreateInstance();
            _documentApiCaller = new DocumentApiCaller(_documentPlatformAddress.Address);
        }

        /// <summary>
        /// Lets a caller be injected; the platform address is still resolved from its factory but
        /// is not used to build the caller.
        /// </summary>
        internal DefaultDocumentPlatformConnector(IDocumentApiCaller caller)
        {
            _presentDocumentAsExternal = false;
            _identity = IdentityFactory.Instance.CreateInstance();
            _documentPlatformAddress = DocumentPlatformAddressFactory.Instance.CreateInstance();
            _documentApiCaller = caller;
        }

        public DefaultDocumentPlatformConnector(bool presentDocumentsAsExternal)
        {
            _presentDocumentAsExternal = presentDocumentsAsExternal;
            _identity = IdentityFactory.Instance.CreateInstance();
            _documentPlatformAddress = DocumentPlatformAddressFactory.Instance.CreateInstance();
            _documentApiCaller = new DocumentApiCaller(_documentPlatformAddress.Address);
        }

        /// <summary>
        /// Metadata is validated before any request, so invalid input throws ArgumentException and
        /// no call is made. GetAwaiter().GetResult() blocks the calling thread and rethrows a
        /// failing task's exception unwrapped. The returned result holds the platform's answer, and
        /// its errors are only traced.
        /// </summary>
        public BusinessResult<string> Add(Stream documentStream, Guid groupingId, AddDocumentMetadata metadata, string clientId = "")
        {
            CheckDocumentMetadataValidity(metadata);

            string sClientId = GetClientId(clientId);
            string userLogin = _identity.UserLogin;

            //sending document
            BusinessResult<string> br = _documentApiCaller.SendDocumentAsync(sClientId, groupingId, userLogin, documentStream, metadata).ConfigureAwait(false).GetAwaiter().GetResult();

            //trace d'erreurs éventuelles
            TraceErrors(br);

            return br;
        }

        /// <summary>
        /// Uses the update validation, which checks only the existing extension, MIME type and
        /// technical name; display name, expiry and size are not required.
        /// </summary>
        public BusinessResult<UpdatedDocumentMetadata> Update(Stream documentStream, string referenceId, UpdateDocumentMetadata metadata, string clientId = "")
        {
            CheckDocumentMetadataValidity(metadata);

            string sClientId = GetClientId(clientId);
            string userLogin = _identity.UserLogin;

            //update document
            BusinessResult<UpdatedDocumentMetadata> br = _documentApiCaller.SendDocumentUpdateAsync(sClientId, referenceId, userLogin, documentStream, metadata).ConfigureAwait(false).GetAwaiter().GetResult();

            //trace d'erreurs éventuelles
            TraceErrors(br);

            return br;
        }

        /// <summary>
        /// Unlike the stream overloads, neither url nor displayName is checked before the call.
        /// </summary>
        public BusinessResult<string> Add(string url, Guid groupingId, string displayName, string clientId = "")
        {
            string sClientId = GetClientId(clientId);
            string userLogin = _identity.UserLogin;

            //sending document
            BusinessResult<string> br = _documentApiCaller.AddUrlAsync(sClientId, groupingId, userLogin, url, displayName).ConfigureAwait(false).GetAwaiter().GetResult();

            //trace d'erreurs éventuelles
            TraceErrors(br);

            return br;
        }

        /// <summary>
        /// Checks run in a fixed order and the first empty field throws, naming that field in a
        /// localized message. SizeInBytes of 0 is refused, e.g. an empty file with a valid name
        /// still fails.
        /// </summary>
        internal static void CheckDocumentMetadataValidity(AddDocumentMetadata metadata)
        {
            if (EnumerableHelper.IsNullOrEmpty(metadata.DisplayName))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "DisplayName"), "metadata");
            }

            if (EnumerableHelper.IsNullOrEmpty(metadata.Extension))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "Extension"), "metadata");
            }

            if (EnumerableHelper.IsNullOrEmpty(metadata.MimeType))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "MimeType"), "metadata");
            }

            if (metadata.SizeInBytes == 0)
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "SizeInBytes"), "metadata");
            }

            if (EnumerableHelper.IsNullOrEmpty(metadata.TechnicalName))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "TechnicalName"), "metadata");
            }
        }

        /// <summary>
        /// Only the three existing-document fields are required here; NewDisplayName and
        /// NewExpiredOn may be empty.
        /// </summary>
        internal static void CheckDocumentMetadataValidity(UpdateDocumentMetadata metadata)
        {
            if (EnumerableHelper.IsNullOrEmpty(metadata.ExistingExtension))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "Extension"), "metadata");
            }

            if (EnumerableHelper.IsNullOrEmpty(metadata.ExistingMimeType))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "MimeType"), "metadata");
            }

            if (EnumerableHelper.IsNullOrEmpty(metadata.ExistingTechnicalName))
            {
                throw new ArgumentException(FrameworkResources.Instance.GetString("Documents.Common.InvalidValueInMetadata", "TechnicalName"), "metadata");
            }
        }

        /// <summary>
        /// Resolves the reference to its URL first, then downloads from that URL. Each step's
        /// violations are merged into br, which is returned early at the first failure.
        /// </summary>
        public BusinessResult<DocumentContent> GetStream(string referenceId)
        {
            BusinessResult<DocumentContent> br = new BusinessResult<DocumentContent>();

            try
            {
                //get url
                BusinessResult<DocumentReference> urlResult = GetUrl(referenceId);
                br.Merge(urlResult);

                if (br.HasViolations())
                {
                    //error
                    TraceErrors(br);
                    return br;
                }

                //create document instance
                br.Value = new DocumentContent();
                // Value already exists when the download is tried, so a failed download returns a
                // DocumentContent with an empty stream and no copied properties.
                br.Value.Stream = new MemoryStream();

                //get the document
                BusinessResult<Stream> streamResult = InternalGetStream(urlResult.Value.Url);
                br.Merge(streamResult);

                if (br.HasViolations())
                {
                    //error
                    TraceErrors(br);
                    return br;
                }

                //copy stream
                StreamHelper.CopyStream(streamResult.Value, br.Value.Stream);
                // Rewinds after copying so the caller reads the content from its first byte.
                br.Value.Stream.Seek(0, SeekOrigin.Begin);

                //copy properties
                urlResult.Value.CopyPropertiesTo(br.Value);
                // CopyPropertiesTo skips Metadata, so it is copied here; IsExternal then reflects
                // the reference's metadata.
                br.Value.CopyMetadata(urlResult.Value.Metadata);

                //trace
                TraceErrors(br);

                return br;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // An ArgumentOutOfRangeException from the steps above is reported as a UrlFormat
                // business error instead of propagating.
                br.AddError(BusinessErrorKinds.Rule.UrlFormat, "Invalid Url : {0}", ex.Message);
                TraceErrors(br);
                return br;
            }
        }

        /// <summary>
        /// Runs the async download on the thread pool and blocks with Wait; the initial br is only
        /// a placeholder that the awaited result replaces.
        /// </summary>
        private BusinessResult<Stream> InternalGetStream(string url)
        {
            BusinessResult<Stream> br = new BusinessResult<Stream>();
            System.Threading.Tasks.Task.Run(async () =>
            {
                br = await _documentApiCaller.GetStreamAsync(url);
            }).Wait();
            return br;
        }

        public BusinessResult<DocumentReference> GetUrl(string referenceId, string clientId = "")
        {
            // Only null is rejected; an empty referenceId is passed on to the platform.
            if (referenceId == null)
            {
                throw new ArgumentNullException("referenceId");
            }

            string sClientId = GetClientId(clientId);
            string userLogin = _identity.UserLogin;

            //get url
            BusinessResult<DocumentReference> br = _documentApiCaller.GetUrlAsync(sClientId, userLogin, referenceId).ConfigureAwait(false).GetAwaiter().GetResult();

            //We always trace, so that we can see any tentative to access document
            TraceErrors(br);

            return br;
        }

        /// <summary>
        /// Example: an empty string yields _identity.ClientId, while "C42" is passed through
        /// unchanged.
        /// </summary>
        private string GetClientId(string clientId)
        {
            string sClientId;

            //client Id when not specified is the one provided by identity (in most cases : customer id)
            if (EnumerableHelper.IsNullOrEmpty(clientId))
            {
                sClientId = _identity.ClientId;
            }
            else
            {
                sClientId = clientId;
            }

            return sClientId;
        }

        private static void TraceErrors(BusinessResult br)
        {
            // Successful results write nothing. Otherwise each violation from AllErrors is written
            // as its kind, a dash, the message and a semicolon, with the kind formatted in the
            // invariant culture; e.g. kind K and message "Not found" give "K-Not found;".
            if (!br.IsSuccess)
            {
                BusinessViolationCollection errors = br.AllErrors();
                for (int i = 0; i < errors.Count; i++)
                {
                    BusinessViolation violation = errors[i];
                    Trace.Write(violation.ErrorKind.ToString(CultureInfo.InvariantCulture) + "-" + violation.Message + ";");
                }
            }
        }
    }
}
