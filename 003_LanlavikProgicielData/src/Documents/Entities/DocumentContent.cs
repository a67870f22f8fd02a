/*
 * Represents a fetched document: its descriptive fields, a content stream and a metadata
 * dictionary from which IsExternal is derived. The connector fills it by copying fields from a
 * DocumentReference and then calling CopyMetadata.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lanlavik.Progiciel.Data.Documents.Entities
{
    public class DocumentContent
    {
        public string Id { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ExpiredOn { get; set; }
        public string DisplayName { get; set; }
        public string TechnicalName { get; set; }
        public string Extension { get; set; }
        public ulong SizeInBytes { get; set; }
        public string MimeType { get; set; }
        private Stream _stream;

        public Stream Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }

        public Dictionary<string, string> Metadata
        {
            get
            {
                return _metadata;
            }
        }

        public bool IsExternal
        {
            get
            {
                string stringValue;
                if (_metadata.TryGetValue("IsExternal", out stringValue))
                {
                    // Ordinal comparison, so only the exact text "true" counts; "True" or "1" give
                    // false, as does a missing key.
                    return string.Equals(stringValue, "true", StringComparison.Ordinal);
                }

                return false;
            }
        }

        private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();

        internal void CopyMetadata(Dictionary<string, string> source)
        {
            // Clearing first makes the result an exact copy of source rather than a merge; Add
            // cannot meet duplicates because the source keys are unique.
            Metadata.Clear();
            foreach (KeyValuePair<string, string> pair in source)
            {
                Metadata.Add(pair.Key, pair.Value);
            }
        }
    }
}
