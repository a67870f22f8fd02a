/*
 * Carries the changes for updating a document: a new display name and expiry, plus the existing
 * technical name, extension and MIME type, which the connector requires to be non-empty.
 */
using System;

namespace Lanlavik.Progiciel.Data.Documents.Entities
{
    public class UpdateDocumentMetadata
    {
        private DateTime? _newExpiredOn;

        public DateTime? NewExpiredOn
        {
            get
            {
                return _newExpiredOn;
            }
            set
            {
                // As in AddDocumentMetadata, null is ignored and any other value is stored in UTC.
                if (value.HasValue)
                {
                    _newExpiredOn = value.Value.Kind == DateTimeKind.Utc ? value : value.Value.ToUniversalTime();
                }
            }
        }

        public string NewDisplayName { get; set; }

        public string ExistingTechnicalName { get; set; }

        public string ExistingExtension { get; set; }

        public string ExistingMimeType { get; set; }
    }
}
