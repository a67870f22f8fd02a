/*
 * Describes a stored document as the platform returns it, including its URL, update time and
 * metadata but no content. CopyPropertiesTo transfers the shared descriptive fields into a
 * DocumentContent. UpdatedOn, IsExternal, Url and Metadata are not copied; the connector copies
 * Metadata separately through DocumentContent.CopyMetadata.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.Documents.Entities
{
    public class DocumentReference
    {
        public string Id { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime? ExpiredOn { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string DisplayName { get; set; }

        public string TechnicalName { get; set; }

        public string Extension { get; set; }

        public ulong SizeInBytes { get; set; }

        public string MimeType { get; set; }

        public bool IsExternal { get; set; }

        public string Url { get; set; }

        public void CopyPropertiesTo(DocumentContent documentContent)
        {
            if (documentContent == null)
            {
                throw new ArgumentNullException("documentContent");
            }

            // IsExternal is not copied because DocumentContent computes it from the IsExternal
            // entry in its metadata.
            documentContent.CreatedOn = CreatedOn;
            documentContent.DisplayName = DisplayName;
            documentContent.ExpiredOn = ExpiredOn;
            documentContent.Extension = Extension;
            documentContent.Id = Id;
            documentContent.MimeType = MimeType;
            documentContent.SizeInBytes = SizeInBytes;
            documentContent.TechnicalName = TechnicalName;
        }

        private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();

        public Dictionary<string, string> Metadata
        {
            get
            {
                return _metadata;
            }
        }
    }
}
