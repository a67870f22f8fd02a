/*
 * Extracts the UIDVALIDITY and the new message UID from an APPEND reply whose message starts with
 * an APPENDUID code. For "[APPENDUID 7 42] done" they are 7 and 42, and both stay null when the
 * message does not match.
 */
using System.Text.RegularExpressions;

namespace Limilabs.Client.IMAP.Response
{
  class AppendUIDResponse
  {
    private static readonly Regex _regex = new Regex(@"^\[APPENDUID (?<uidvalidity>[0-9]*) (?<uid>[0-9]*)\].*", RegexOptions.Compiled);

    public long? UIDValidity { get; private set; }

    public long? MessageUID { get; private set; }

    public AppendUIDResponse(ImapResponse response)
    {
      Match match = _regex.Match(response.Message);
      if (match.Success)
      {
        if (match.Groups["uid"].Success)
          MessageUID = long.Parse(match.Groups["uid"].Value);

        if (match.Groups["uidvalidity"].Success)
          UIDValidity = long.Parse(match.Groups["uidvalidity"].Value);
      }
    }
  }
}
