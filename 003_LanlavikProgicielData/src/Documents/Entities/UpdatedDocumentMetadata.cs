/*
 * Result of a document update: when it happened and the resulting size. CopyPropertiesTo copies
 * both values into another instance and throws ArgumentNullException for a null target.
 */
using System;

namespace Lanlavik.Progiciel.Data.Documents.Entities
{
    public class UpdatedDocumentMetadata
    {
        public DateTime UpdatedOn { get; set; }

        public ulong UpdatedSizeInBytes { get; set; }

        public void CopyPropertiesTo(UpdatedDocumentMetadata documentContent)
        {
            if (documentContent == null)
            {
                throw new ArgumentNullException("documentContent");
            }

            documentContent.UpdatedOn = UpdatedOn;
            documentContent.UpdatedSizeInBytes = UpdatedSizeInBytes;
        }
    }
}
