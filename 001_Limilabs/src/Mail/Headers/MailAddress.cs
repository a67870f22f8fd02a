using System;
using System.Collections.Generic;
using System.Diagnostics;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Parsers;
using Limilabs.Parsers;

namespace Limilabs.Mail.Headers
{
  /// <summary>
  /// Mail address.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{DebuggerDisplay}")]
  public abstract class MailAddress
  {
    /// <summary>
    /// Gets or sets display name.
    /// </summary>
    /// <value>The display name.</value>
    public string Name { get; internal set; }

    /// <summary>
    /// Renders the current object as a string.
    /// </summary>
    /// <returns></returns>
    public abstract string Render();

    /// <summary>
    /// Gets all group members. Returns itself for mailbox.
    /// </summary>
    /// <returns></returns>
    public abstract List<MailBox> GetMailboxes();

    ///<summary>
    ///A string to debug-display the object instance (e.g. in text visualizers). It should NOT be used from program logic!
    ///</summary>
    /// <remarks>
    /// Exists only so that (MailAddress)object.ToString() works as expected.
    /// Otherwise cast and Debugger.DebuggerDisplay would both use MailAddress.ToString() which may be overrided in subclasses.
    /// </remarks>
    public string DebuggerDisplay
    {
      // Goes through the virtual ToString, so a subclass override decides what the debugger shows.
      get { return ToString(); }
    }

    #region Construtors

    internal MailAddress()
    {
    }
    
    /// <summary>
    /// Only a display name is set here; subclasses supply the address or group members.
    /// </summary>
    internal MailAddress(string name)
    {
      Name = name;
    }

    #endregion
  }
}
