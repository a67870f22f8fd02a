/*
 * Builds a MailBuilder that recreates a message from its headers, HTML and plain text while
 * leaving out visual or non-visual attachments on request. The headers to copy come from an
 * embedded resource list, loaded once in the static constructor.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Infrastructure;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail
{
  class NoAttachmentsBuilder
  {
    readonly IMail _original;
    static readonly List<string> _headersToCopy;

    #region Constructors

    static NoAttachmentsBuilder()
    {
      // Each non-comment line contributes its first word, cut at a space or tab, as a header name.
      _headersToCopy = new Resource("Limilabs.Mail.MailHeadersList.txt").ReadAllLinesIgnoreComments().ConvertAll(x => x.Split(' ', '\t')[0]);
    }

    public NoAttachmentsBuilder(IMail mail)
    {
      _original = mail;
    }

    #endregion

    #region Public Methods

    public MailBuilder RemoveAttachments(bool removeVisuals, bool removeNonVisuals)
    {
      var builder = new MailBuilder
        {
          SetDefaults = false
        };

      HeaderList headers = _original.Headers.GetUpdatedHeaders();

      // Headers are copied in resource-list order, keeping every occurrence of each name.
      foreach (string header in _headersToCopy)
      {
        List<Headers.Infrastructure.Header> foundHeaders = headers.GetHeaders(header);

        foreach (Headers.Infrastructure.Header foundHeader in foundHeaders)
        {
          builder.AddCustomHeader(foundHeader);
        }
      }

      builder.Html = _original.Html;
      builder.Text = _original.Text;

      CopyAttachments(builder, removeVisuals, removeNonVisuals);

      return builder;
    }

    #endregion

    #region Private methods

    void CopyAttachments(MailBuilder builder, bool removeVisuals, bool removeNonVisuals)
    {
      // For example, removeVisuals true with removeNonVisuals false copies only the non-visual
      // attachments.
      if (!removeVisuals)
        foreach (MimeData visual in _original.Visuals)
          builder.AddVisual(visual);

      if (!removeNonVisuals)
        foreach (MimeData attachment in _original.NonVisuals)
          builder.AddAttachment(attachment);
    }

    #endregion
  }
}
