/*
 * Reads one IMAP command reply from a stream. Untagged lines are collected in Lines until the
 * tagged completion line, or a leading "+" continuation, ends the read. That final line is split
 * into status and message, and any bracketed response code is kept in AdditionalResponse.
 * Subclasses override LineReceived to react to each collected line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Limilabs.Client.IMAP.Infrastructure;

namespace Limilabs.Client.IMAP
{
  public class ImapResponse
  {
    private static readonly Regex _additionalResponseRegex = new Regex(@"\[(?<code>.*)\]", RegexOptions.Compiled);

    public string Tag { get; private set; }

    public ImapResponseStatus ImapResponseStatus { get; private set; }

    public string Message { get; private set; }

    public List<string> Lines { get; private set; }

    public string StatusLine { get; private set; }

    internal string AdditionalResponse { get; private set; }

    internal ImapResponse(string tag)
    {
      Tag = tag;
      Lines = new List<string>();
    }

    internal void Read(Stream reader)
    {
      var imapReader = new ImapLineReader(reader);

      bool isFirstLine = true;

      string line;
      while (true)
      {
        line = imapReader.ReadLine();
        // A "+" ends the read only as the first line; later lines starting with "+" are collected
        // as data.
        if (line.StartsWith(Tag + " OK") ||
        line.StartsWith(Tag + " NO") ||
        line.StartsWith(Tag + " BAD") ||
        (isFirstLine && line.StartsWith("+")))
          break;

        LineReceived(line);
        isFirstLine = false;
      }

      ProcessStatusLine(line);
    }

    internal virtual void LineReceived(string line)
    {
      Lines.Add(line);
    }

    internal void ProcessStatusLine(string line)
    {
      StatusLine = line;

      // "A1 OK [READ-WRITE] done" gives status OK, Message "[READ-WRITE] done" and
      // AdditionalResponse "READ-WRITE". "+ ready" gives SendMoreData with Message "ready".
      if (StatusLine.StartsWith("+"))
      {
        string[] parts = line.Split(new[] {' '}, 2);
        ImapResponseStatus = ImapResponseStatus.SendMoreData;
        Message = parts.Length == 2 ? parts[1] : "";
      }
      else
      {
        string[] parts = line.Split(new[] {' '}, 3);
        ImapResponseStatus = ParseStatusName(parts[1]);
        Message = parts.Length == 3 ? parts[2] : "";
      }

      AdditionalResponse = ExtractAdditionalResponse(Message);
    }

    internal static ImapResponseStatus ParseStatusName(string statusName)
    {
      if (statusName == "+")
        return ImapResponseStatus.SendMoreData;

      if (statusName == "OK")
        return ImapResponseStatus.Positive;

      if (statusName == "NO")
        return ImapResponseStatus.Negative;

      // Any other status word, including BAD, maps to Error.
      return ImapResponseStatus.Error;
    }

    private string ExtractAdditionalResponse(string message)
    {
      // The greedy pattern spans from the first '[' to the last ']' in the message; the result is
      // null when there is no match.
      Match match = _additionalResponseRegex.Match(message);
      if (match.Success)
      {
        return match.Groups["code"].Value;
      }
      return null;
    }

    public override string ToString()
    {
      var sb = new StringBuilder();
      Lines.ForEach(x => sb.AppendLine(x));
      sb.AppendLine(StatusLine);

      return sb.ToString();
    }
  }
}
