/*
 * Carries the descriptive fields and free-form key/value metadata sent when adding a document,
 * with ExpiredOn always held in UTC.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.Documents.Entities
{
    public class AddDocumentMetadata
    {
        private DateTime? _expiredOn;

        public DateTime? ExpiredOn
        {
            get
            {
                return _expiredOn;
            }
            set
            {
                // Assigning null is ignored and keeps any earlier value; Local or Unspecified
                // kinds go through ToUniversalTime, which treats Unspecified as local time.
                if (value.HasValue)
                {
                    _expiredOn = value.Value.Kind == DateTimeKind.Utc ? value : value.Value.ToUniversalTime();
                }
            }
        }

        public string DisplayName { get; set; }

        public string TechnicalName { get; set; }

        public string Extension { get; set; }

        public ulong SizeInBytes { get; set; }

        public string MimeType { get; set; }

        public Dictionary<string, string> Metadata
        {
            get
            {
                return _metadata;
            }
        }

        /// <summary>
        /// Created once and exposed without a setter, so callers fill it in place.
        /// </summary>
        private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();
    }
}
