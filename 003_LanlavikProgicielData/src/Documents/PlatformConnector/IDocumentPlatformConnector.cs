/*
 * Synchronous contract for storing documents or URLs on the document platform and reading them
 * back by reference.
 */
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Documents.Entities;
using System;
using System.IO;

namespace Lanlavik.Progiciel.Data.Documents.PlatformConnector
{
    public interface IDocumentPlatformConnector
    {
        /// <summary>
        /// clientId defaults to an empty string here; GetStream takes no client identifier at all.
        /// </summary>
        BusinessResult<string> Add(Stream documentStream, Guid groupingId, AddDocumentMetadata metadata, string clientId = "");

        BusinessResult<UpdatedDocumentMetadata> Update(Stream documentStream, string referenceId, UpdateDocumentMetadata metadata, string clientId = "");

        BusinessResult<string> Add(string url, Guid groupingId, string displayName, string clientId = "");

        BusinessResult<DocumentReference> GetUrl(string referenceId, string clientId = "");

        BusinessResult<DocumentContent> GetStream(string referenceId);
    }
}
