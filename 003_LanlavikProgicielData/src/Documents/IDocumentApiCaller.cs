/*
 * Asynchronous contract for the document API: uploading or updating a document stream with
 * metadata, registering a URL, and fetching a stream or a URL reference, each result wrapped in a
 * BusinessResult.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Documents.Entities;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Lanlavik.Progiciel.Data.Documents
{
    interface IDocumentApiCaller
    {
        Task<BusinessResult<string>> SendDocumentAsync(string clientId, Guid groupingId, string userLogin, Stream documentStream, AddDocumentMetadata metadata);

        /// <summary>
        /// Updates address an existing document by referenceId instead of by grouping identifier.
        /// </summary>
        Task<BusinessResult<UpdatedDocumentMetadata>> SendDocumentUpdateAsync(string clientId, string referenceId, string userLogin, Stream documentStream, UpdateDocumentMetadata metadata);

        Task<BusinessResult<Stream>> GetStreamAsync(string url);

        Task<BusinessResult<string>> AddUrlAsync(string clientId, Guid groupingId, string userLogin, string url, string displayName);

        Task<BusinessResult<DocumentReference>> GetUrlAsync(string clientId, string userLogin, string referenceId);
    }
}
