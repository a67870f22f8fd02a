/*
 * Models a multipart/related part whose Root is either set during building through SetRoot or
 * found after parsing. Parsing picks the part whose content-id header equals the "start" option of
 * Content-Type and otherwise falls back to the first part.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;

namespace Limilabs.Mail.MIME
{
	/// <summary>
	/// MIME multipart/related part.
	/// http://tools.ietf.org/html/rfc2387
	/// </summary>
	[Serializable]
	public class MimeRelated : MimeMultipart
	{
        internal MimeRelated(HeaderCollection headers) : base(headers)
        {
        }

	    /// <summary>
	    /// Root attachment, for html document this will always be html body.
	    /// </summary>
	    public MimeBase Root { get; private set; }

	    internal void SetRoot(MimeBase root)
	    {
	        Root = root;
	        // Root is also appended to Parts, so each call adds another part.
	        Parts.Add(root);
	    }

	    internal override void ParseBody(StringPart body)
        {
            base.ParseBody(body);
            Root = SearchRoot();
            if (Root == null && Parts.Count > 0)
            {
                Root = Parts[0];
            }
        }

        MimeBase SearchRoot()
        {
            string contentId = ContentTypeHeader["start"];
            if (contentId == null)
                return null;

            IEnumerator<MimeBase> enumerator = Parts.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // This is an exact string comparison, so both values must match, including any
                // brackets, and the first match wins.
                if (enumerator.Current.Headers["content-id"] == contentId)
                {
                    return enumerator.Current;
                }
            }

            return null;
        }
    }
}
