using System;
using System.Text;
using System.IO;

using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners.BrackedId;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP
{
  /// <summary>
  /// Describes one leaf part of a message as reported by the server's body structure, with defaults
  /// of the common default encoding and 7bit transfer encoding until parsed values replace them.
  /// </summary>
  [Serializable]
  public class MimeStructure
  {
    readonly SafeFileName _safeFileName = new SafeFileName();

    internal MimeStructure(string id)
    {
      ID = id;
      SetDefaultEncoding();
      SetDefaultTransferEncoding();
    }

    void SetDefaultEncoding()
    {
      this.Encoding = CommonEncodings.Default;
    }

    void SetDefaultTransferEncoding()
    {
      this.ContentTransferEncoding = MimeEncoding.Bit7;
    }

    /// <summary>
    /// An empty or unknown charset name falls back to the default encoding instead of throwing, so
    /// one odd part cannot fail the whole structure parse.
    /// </summary>
    internal void SetCharset(string charset)
    {
      if (String.IsNullOrEmpty(charset))
      {
        SetDefaultEncoding();
        return;
      }
      try
      {
        this.Encoding = Encoding.GetEncoding(charset);
      }
      catch (Exception)
      {
        SetDefaultEncoding();
      }
    }

    internal void SetContentTransferEncoding(string contentTransferEncoding)
    {
      if (String.IsNullOrEmpty(contentTransferEncoding))
      {
        SetDefaultTransferEncoding();
        return;
      }
      this.ContentTransferEncoding = new MimeEncoding(contentTransferEncoding);
    }

    /// <summary>
    /// An empty size leaves Size unchanged; an unparsable one sets it to -1 so callers can tell it
    /// apart from a real zero.
    /// </summary>
    internal void SetSize(string size)
    {
      if (!String.IsNullOrEmpty(size))
      {
        try
        {
          this.Size = Int64.Parse(size);
        }
        catch (Exception)
        {
          this.Size = -1;
        }
      }
    }

    internal void SetContentType(string contentType)
    {
      if (String.IsNullOrEmpty(contentType))
        return;

      this.ContentType = ContentType.Parse(contentType);
    }

    /// <summary>
    /// Base64 inflates content by roughly a third plus line breaks, so a 1370-byte encoded part
    /// estimates to 1000 bytes; uuencoded parts use 1.33. Unknown encodings return the encoded size
    /// unchanged.
    /// </summary>
    public long EstimateActualSize()
    {

      if (this.ContentTransferEncoding == MimeEncoding.Bit7 ||
      this.ContentTransferEncoding == MimeEncoding.Bit8 ||
      this.ContentTransferEncoding == MimeEncoding.Binary ||
      this.ContentTransferEncoding == MimeEncoding.QuotedPrintable)
        return Size;

      if (this.ContentTransferEncoding == MimeEncoding.Base64)
        return (long)(Size / 1.37);

      if (this.ContentTransferEncoding == MimeEncoding.XUUE ||
      this.ContentTransferEncoding == MimeEncoding.UUE)
        return (long)(Size / 1.33);

      return Size;
    }

    internal bool HasFileName()
    {
      return !string.IsNullOrEmpty(this.FileName);
    }

    /// <summary>
    /// A null content id is ignored, leaving ContentId null; an empty string is still parsed.
    /// </summary>
    internal void SetContentId(string cid)
    {
      if (cid == null)
        return;

      this.ContentId = BracketIdHeader.Parse(cid);
    }

    /// <summary>
    /// Represents uniqe ID of the mime part.
    /// </summary>
    public string ID { get; internal set; }

    /// <summary>
    /// File name of the attachment. This is the raw value of the file name 
    /// which may contain illegal characters. To get safe filename, use SafeFileName.
    /// </summary>
    public string FileName { get; internal set; }

    /// <summary>
    /// Safe file name of the attachment. All illegal characters are removed. 
    /// </summary>
    public string SafeFileName { get { return _safeFileName.GetSafeFileName(FileName); } }

    /// <summary>
    /// Content-Transfer-Encoding of the attachment. Default value is 7bit.
    /// </summary>
    public MimeEncoding ContentTransferEncoding { get; private set; }

    /// <summary>
    /// Content-ID of the attachment.
    /// </summary>
    public string ContentId { get; private set; }

    /// <summary>
    /// Size of the mime part in bytes. Actual content size can be smaller since
    /// the content can be encoded using Base64 or Quote-Printable.
    /// </summary>
    public long Size { get; internal set; }

    /// <summary>
    /// Content encoding of the attachment. Default value is dependent on
    /// the content type.
    /// </summary>
    public Encoding Encoding { get; private set; }

    /// <summary>
    /// Content type of the attachment.
    /// </summary>
    public ContentType ContentType { get; private set; }

    internal bool IsVisual { get; set; }
  }
}
