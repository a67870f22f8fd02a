/*
 * An ImapResponse that stores each collected line and then runs the supplied callback, so a caller
 * can react to every line as it arrives.
 */
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
  class IdleResponse : ImapResponse
  {
    private readonly Action _callback;

    internal IdleResponse(string tag, Action callback) : base(tag)
    {
      _callback = callback;
    }
    
    internal override void LineReceived(string line)
    {
      base.LineReceived(line);
      
      _callback();
    }
  }
}
