/*
 * Builds and runs an IMAP SEARCH or SORT command through a chained interface: Where sets the
 * criterion, and ResultsAs, UseEncoding, NoCharset and Sort adjust how the command is rendered.
 * GetList, or an implicit conversion to List<long>, renders the command with CreateImapCommand and
 * sends it through the callback. On failure it retries once with a charset suggested by the
 * server, then parses the reply as a sort or search result.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Limilabs.Infrastructure;
using Limilabs.Client.IMAP.Response;
using Limilabs.Client.IMAP.Infrastructure;

namespace Limilabs.Client.IMAP
{
  public class FluentSearch
  {
    /// <summary>
    /// Defaults to UIDs, which prefixes the command with "UID".
    /// </summary>
    ResultType _resultType = ResultType.Uids;
    ICriterion _criterion;
    readonly SendImapCommandCallback _imapCallback;
    readonly bool _supportsSort;
    ISorter _sorter;
    bool _encodingWasSetExplicitly;
    Encoding _encoding;
    bool _noCharset;

    internal FluentSearch(SendImapCommandCallback callback, bool supportsSort)
    {
      _imapCallback = callback;
      _supportsSort = supportsSort;
    }

    public FluentSearch ResultsAs(ResultType resultType)
    {
      _resultType = resultType;
      return this;
    }

    public FluentSearch UseEncoding(Encoding encoding)
    {
      Argument.IsNotNull(encoding, "encoding");

      _encodingWasSetExplicitly = true;
      _encoding = encoding;

      return this;
    }

    public FluentSearch NoCharset()
    {
      _noCharset = true;
      // Windows-1252 supplies the byte encoding, while _noCharset keeps the CHARSET clause out of
      // SEARCH.
      UseEncoding(CommonEncodings.Windows1252);

      return this;
    }

    public FluentSearch Where(ICriterion criterion)
    {
      _criterion = criterion;
      return this;
    }

    public FluentSearch Sort(ISorter sorter)
    {
      // Where must be called before Sort, and only on a server reporting SORT support; otherwise
      // this throws.
      SortMustBeSupported();
      WhereMustBeDefined();
      _sorter = sorter;
      return this;
    }

    public List<long> GetList()
    {
      ImapResponse response = _imapCallback(CreateImapCommand());

      // A NO or BAD reply may list the charsets the server accepts; the search is retried once with the
      // first one.
      if (response.ImapResponseStatus == ImapResponseStatus.Negative
        || response.ImapResponseStatus == ImapResponseStatus.Error)
        response = RepeatWithDifferentCharset(response);

      // If no retry was possible or the retry also failed, the server message is thrown.
      if (response.ImapResponseStatus != ImapResponseStatus.Positive)
        throw new ServerException(response.Message);

      if (ShouldSort())
        return new SortResponse(response).GetList();

      return new SearchResponse(response).GetList();
    }

    /// <summary>
    /// Only the first suggested charset is tried. "US-ASCII" switches to NoCharset and any other
    /// name goes through Encoding.GetEncoding; with no suggestion, the original reply is returned
    /// unchanged.
    /// </summary>
    ImapResponse RepeatWithDifferentCharset(ImapResponse response)
    {
      var negative = new NegativeSearchResponse(response);
      var charsets = negative.GetCharsets();
      if (charsets.Count > 0)
      {
        string charset = charsets[0];
        if (charset == "US-ASCII")
          NoCharset();
        else
          UseEncoding(Encoding.GetEncoding(charset));

        response = _imapCallback(CreateImapCommand());
      }

      return response;
    }

    public static implicit operator List<long>(FluentSearch search)
    {
      return search.GetList();
    }

    /// <summary>
    /// Yields, for example, UID SEARCH CHARSET UTF-8 followed by the criterion, or UID SORT (sort
    /// keys) UTF-8 followed by the criterion. SORT names the charset even when NoCharset was
    /// chosen.
    /// </summary>
    internal ImapCommand CreateImapCommand()
    {
      WhereMustBeDefined();

      Encoding encoding = GetEncoding();

      var command = new ImapCommand(encoding);

      if (NeedsUid())
      {
        command.AddCommand("UID");
        command.AddCommand(" ");
      }

      if (ShouldSort())
      {
        command.AddCommand("SORT");
        command.AddCommand(" ");
        command.AddCommand("(");
        RenderSort(command);
        command.AddCommand(")");
        command.AddCommand(" ");
        command.AddParameter(encoding.HeaderName.ToUpper());

        command.AddCommand(" ");
      }
      else
      {
        command.AddCommand("SEARCH");
        command.AddCommand(" ");
        if (IsCharsetNeeded(encoding))
        {
          command.AddCommand("CHARSET");
          command.AddCommand(" ");
          command.AddParameter(encoding.HeaderName.ToUpper());
          command.AddCommand(" ");
        }
      }

      _criterion.Render(command);

      return command;
    }

    private bool IsCharsetNeeded(Encoding encoding)
    {
      if (_noCharset)
        return false;

      if (encoding == CommonEncodings.ASCII)
        return false;

      return true;
    }

    void WhereMustBeDefined()
    {
      if (_criterion == null)
        throw new Exception("Where condition was not specified. Please use Where method to specify search criteria.");
    }

    void SortMustBeSupported()
    {
      if (!_supportsSort)
        throw new Exception("SORT is not supported by remote server.");
    }

    bool NeedsUid()
    {
      return _resultType == ResultType.Uids;
    }

    bool ShouldSort()
    {
      return _sorter != null;
    }

    void RenderSort(ImapCommand command)
    {
      _sorter.Render(command);
    }

    /// <summary>
    /// Precedence is an explicit encoding first, then ASCII when the criterion is all ASCII, else
    /// UTF-8. An ASCII result omits CHARSET from SEARCH.
    /// </summary>
    Encoding GetEncoding()
    {
      if (_encodingWasSetExplicitly)
        return _encoding;

      if (_criterion.IsASCII())
        return CommonEncodings.ASCII;

      return Encoding.UTF8;
    }
  }
}
