/*
 * Turns the parenthesized BODYSTRUCTURE data of one FETCH reply into a summary of a message's MIME
 * parts. Parse builds the parse tree and Process reads the UID, then walks the structure,
 * recursing through multipart nodes and handing each leaf part to ProcessOne with a dotted part
 * id. CreateMimeStructure builds a MimeStructure from the leaf's fields and marks it visual or not
 * from its disposition. The first suitable unnamed text/plain and text/html parts fill Text and
 * Html, and every other part goes into Attachments and also into Visuals or NonVisuals.
 */
using System;
using System.Collections.Generic;
using Limilabs.Client.IMAP.Response;
using Limilabs.Mail.Headers;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP
{
  [Serializable]
  public class BodyStructure
  {
    internal BodyStructure(long messageNumber)
    {
      this.MessageNumber = messageNumber;

      Attachments = new List<MimeStructure>();
      Visuals = new List<MimeStructure>();
      NonVisuals = new List<MimeStructure>();
    }

    /// <summary>
    /// UID number. Very often it's equal to null because
    /// Fetch can be used without UID prefix.
    /// </summary>
    public long? UID { get; internal set; }

    public long MessageNumber { get; private set; }

    /// <summary>
    /// PlainText part of the message.
    /// </summary>
    public MimeStructure Text { get; private set; }

    /// <summary>
    /// Html part of the message.
    /// </summary>
    public MimeStructure Html { get; private set; }

    /// <summary>
    /// List of ALL mime attachments. It's independent to Content-Disposition.
    /// </summary>
    public List<MimeStructure> Attachments { get; private set; }

    /// <summary>
    /// Visuals are attached images, html, alternate forms of the email, etc.
    /// </summary>
    public List<MimeStructure> Visuals { get; private set; }

    /// <summary>
    /// NonVisuals are attached files to the email.
    /// </summary>
    public List<MimeStructure> NonVisuals { get; private set; }

    /// <summary>
    /// A multipart node lists its child parts as nested lists followed by atoms. Nested lists are
    /// skipped and only the first atom decides: its index is returned when it is a known multipart
    /// subtype or "*", otherwise -1. For example (part)(part) "ALTERNATIVE" returns 2, which is the
    /// number of child parts.
    /// </summary>
    static int MultipartIndex(ParenthesesTreeElement root)
    {
      for (int i = 0; i < root.Children.Count; i++)
      {
        ParenthesesTreeElement name = root.Children[i];

        if (name.Children.Count > 0) continue;
        
        if (name.Value.IsIn("*", "MIXED", "RELATED", 
        "RELATIVE", "ALTERNATIVE", "PARALLEL", "DIGEST",
        "REPORT", "SIGNED", "ENCRYPTED", "APPLEDOUBLE"))
          return i;

        return -1; 
      }
      return -1;
    }

    private static bool IsMultipart(ParenthesesTreeElement root)
    {
      return MultipartIndex(root) != -1;
    }

    internal BodyStructure Process(ParenthesesTreeElement root)
    {
      // UID is present only when the FETCH asked for it; a non-numeric value makes Int64.Parse
      // throw.
      string uid = root.FindParameterValue("UID");
      if (!string.IsNullOrEmpty(uid))
        UID = Int64.Parse(uid);
      else
        UID = null;

      ParenthesesTreeElement structure = root.FindParameter("BODYSTRUCTURE");
      if (IsMultipart(structure))
      {
        ParseMultipart(null, structure);
      }
      else
      {
        ProcessOne(structure, "1");
      }

      return this;
    }

    private void ParseMultipart(string prefix, ParenthesesTreeElement root)
    {
      int index = MultipartIndex(root);

      // Only the entries before the subtype atom are child parts. Ids nest, so the second child of
      // part "2" gets "2.2".
      for (int i = 0; i < index; i++)
      {
        string id = GetId(prefix, i);

        ParenthesesTreeElement child = root.Children[i];
        if (IsMultipart(child))
          ParseMultipart(id, child);
        else
          ProcessOne(child, id);
      }
    }

    private void ProcessOne(ParenthesesTreeElement child, string id)
    {
      // Entries with fewer than two children lack a type and subtype and are dropped without any
      // error.
      if (child.Children.Count >= 2)
      {
        string contentType = GetContentType(child);

        MimeStructure mime = CreateMimeStructure(child, id);
        // Visual text/plain and text/html parts compete for the Text and Html slots; any other
        // visual part goes to Visuals.
        if (mime.IsVisual) // explicit, implicit
        {
          if (IsPlainText(contentType))
          {
            ProcessTextPlain(mime);
          }
          else if (IsHtml(contentType))
          {
            ProcessTextHtml(mime);
          }
          else
          {
            AddVisual(mime);
          }
        }
        else
        {
          if (mime.IsVisual)
            AddVisual(mime);
          else
            AddAttachmnet(mime);
        }
      }
    }

    /// <summary>
    /// A named text/plain part always becomes a visual attachment, and among unnamed ones the
    /// largest by Size becomes Text. With sizes 100 then 250, the 250 part wins and the 100 part
    /// moves to Visuals; when the sizes are equal, the first one stays.
    /// </summary>
    private void ProcessTextPlain(MimeStructure mime)
    {
      if (mime.HasFileName())
      {
        AddVisual(mime);
      }
      else if (!IsTextPlainAlreadySet())
      {
        Text = mime;
      }
      else if (IsBetterTextPlain(mime))
      {
        AddVisual(Text);
        Text = mime;
      }
      else
      {
        AddVisual(mime);
      }
    }

    /// <summary>
    /// Unlike text/plain, the first unnamed text/html part keeps the Html slot regardless of size,
    /// and later ones become visual attachments.
    /// </summary>
    private void ProcessTextHtml(MimeStructure mime)
    {
      if (mime.HasFileName())
      {
        AddVisual(mime);
      }
      else if (IsHtmlAlreadySet())
      {
        AddVisual(mime);
      }
      else
      {
        Html = mime;
      }
    }

    private bool IsBetterTextPlain(MimeStructure mime)
    {
      MimeStructure currentText = Text;
      return currentText.Size < mime.Size;
    }

    /// <summary>
    /// Together with AddVisual, this keeps Attachments equal to NonVisuals plus Visuals, in the
    /// order the parts were classified.
    /// </summary>
    private void AddAttachmnet(MimeStructure mime)
    {
      Attachments.Add(mime);
      NonVisuals.Add(mime);
    }

    private void AddVisual(MimeStructure mime)
    {
      Attachments.Add(mime);
      Visuals.Add(mime);
    }

    private static bool IsPlainText(string contentType)
    {
      return contentType == "text/plain";
    }

    private static bool IsHtml(string contentType)
    {
      return contentType == "text/html";
    }

    private bool IsTextPlainAlreadySet()
    {
      return Text != null;
    }

    private bool IsHtmlAlreadySet()
    {
      return Html != null;
    }

    /// <summary>
    /// Reads the leaf fields by position: type, subtype, parameter list, content id, transfer
    /// encoding at 5 and encoded size at 6; index 4 is not read. Shorter lists leave the later
    /// properties at their defaults.
    /// </summary>
    static MimeStructure CreateMimeStructure(ParenthesesTreeElement child, string id)
    {
      var mime = new MimeStructure(id);

      mime.SetContentType(GetContentType(child));

      if (child.Children.Count > 2)
      {
        // 2 Body parameter parenthesized list, containing NAME
        ParenthesesTreeElement parameter = child.Children[2];
        string name = parameter.FindParameterValue("NAME");
        // The NAME parameter has priority; disposition FILENAME values below are used only when it
        // is empty.
        mime.FileName = HeaderDecoder.Decode(name);
        mime.SetCharset(parameter.FindParameterValue("CHARSET"));
      }

      if (child.Children.Count > 3)
      {
        // (3) Body content id
        mime.SetContentId(child.GetChildValue(3));
      }

      if (child.Children.Count > 5)
      {
        // (5) Body content transfer encoding
        mime.SetContentTransferEncoding(child.GetChildValue(5));
      }

      if (child.Children.Count > 6) // If we are on text/plain level
      {
        // (6) Body encoding size
        mime.SetSize(child.GetChildValue(6));
      }

      // Parts default to visual. An ATTACHMENT disposition clears the flag and INLINE sets it
      // again, so if both are found, INLINE wins.
      mime.IsVisual = true; // Very important: mime.IsVisual has to be
      // after mime.SetContentType(GetContentType(child));
      ParenthesesTreeElement attachment = child.FindChildParameter("ATTACHMENT");
      if (attachment != null) // explicit
      {
        string fileName = attachment.FindParameterValue("FILENAME");
        if (string.IsNullOrEmpty(mime.FileName))
          mime.FileName = HeaderDecoder.Decode(fileName);

        mime.IsVisual = false;
      }

      ParenthesesTreeElement inline = child.FindChildParameter("INLINE");
      if (inline != null) // implicit
      {
        if (string.IsNullOrEmpty(mime.FileName))
        {
          string fileName = inline.FindParameterValue("FILENAME");
          mime.FileName = HeaderDecoder.Decode(fileName);
        }

        mime.IsVisual = true;
      }

      return mime;
    }

    static string GetContentType(ParenthesesTreeElement root)
    {
      // Both halves are lower-cased, so "TEXT" "PLAIN" becomes "text/plain" and the exact
      // comparisons in IsPlainText and IsHtml match any case.
      return root.Children[0].Value.ToLower() + '/' +
        root.Children[1].Value.ToLower(); // (0) Body type, (1) Body subtype
    }

    /// <summary>
    /// Part ids are 1-based: top-level index 0 gives "1", and index 2 under prefix "1.3" gives
    /// "1.3.3".
    /// </summary>
    static string GetId(string prefix, int i)
    {
      string id;
      if (prefix == null)
        id = (i + 1).ToString();
      else
        id = prefix + '.' + (i + 1);
      return id;
    }

    internal BodyStructure Parse(string response)
    {
      return Process(ParenthesesTreeElement.Parse(response));
    }
  }
}
