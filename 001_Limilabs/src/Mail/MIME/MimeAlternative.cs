using System;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;

namespace Limilabs.Mail.MIME
{
	/// <summary>
	/// MIME multipart/alternative part.
	/// http://tools.ietf.org/html/rfc2046, Section 5.1.4
	/// </summary>
	[Serializable]
	public class MimeAlternative : MimeMultipart
	{
        internal MimeAlternative(HeaderCollection headers) : base(headers)
        {
        }

        /// <summary>
        /// The first body part is simplest content.
        /// </summary>
	    public MimeBase GetSimplestData()
	    {
	        // Returns null for an empty multipart instead of throwing.
	        if (Parts.Count == 0)
	            return null;

	        return Parts[0];
	    }

        /// <summary>
        /// The last body part is best content.
        /// </summary>
        public MimeBase GetBestData()
        {
            // The parts are in order of increasing preference, so the last one is the richest.
            // With a single part it is both the simplest and the best.
            if (Parts.Count == 0)
                return null;

            return Parts[Parts.Count - 1];
        }
    }
}
