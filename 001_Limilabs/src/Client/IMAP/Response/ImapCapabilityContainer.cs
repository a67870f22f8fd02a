/*
 * Interprets the stored capability strings as typed IMAP extensions and answers support queries
 * from them. SupportedExtensions parses every string through ImapExtensionFactory on each call.
 * The narrower lists and the Supports checks are built from its result, so each query reparses the
 * whole set.
 */
using System.Collections.Generic;

using Limilabs.Client.Common;

namespace Limilabs.Client.IMAP.Response
{
  class ImapCapabilityContainer : CapabilityContainer
  {
    public ImapCapabilityContainer()
    {
    }

    internal ImapCapabilityContainer(IEnumerable<string> list) : base(list)
    {
    }

    /// <summary>
    /// Every capability string yields one entry, so the result has as many entries as GetAll
    /// returns, in the same order.
    /// </summary>
    public List<ImapExtension> SupportedExtensions()
    {
      var result = new List<ImapExtension>();

      var factory = new ImapExtensionFactory();
      foreach (string extension in GetAll())
      {
        ImapExtension extensionType = factory.Parse(extension);
        result.Add(extensionType);
      }

      return result;
    }

    public List<ThreadMethod> SupportedThreadMethods()
    {
      return SupportedExtensions().FindAll(x => x is ImapThreadExtension).ConvertAll(x => ((ImapThreadExtension)x).Method);
    }

    public List<ImapAuthenticationMethod> SupportedAuthenticationMethods()
    {
      return SupportedExtensions().FindAll(x => x is ImapAuthExtension).ConvertAll(x => ((ImapAuthExtension)x).Method);
    }

    /// <summary>
    /// Returns true if the capability list contains the specified extension.
    /// </summary>
    /// <param name="extension">Extension to check for.</param>
    public bool Supports(ImapExtension extension)
    {
      return SupportedExtensions().Contains(extension);
    }

    /// <summary>
    /// Returns true if the capability list contains the specified authentication method.
    /// </summary>
    /// <param name="method">Authentication method to check for.</param>
    public bool Supports(ImapAuthenticationMethod method)
    {
      return SupportedAuthenticationMethods().Contains(method);
    }

    public bool LoginDisabled()
    {
      return Supports(ImapExtension.LoginDisabled);
    }

    public bool SupportsSort()
    {
      return Supports(ImapExtension.Sort);
    }

    public bool StartTLS()
    {
      return Supports(ImapExtension.StartTLS);
    }

    /// <summary>
    /// Picks the first supported method in the order DigestMD5, CramMD5, Plain, Login, and returns
    /// None when the server advertises none of them. Each check reparses the capability list.
    /// </summary>
    public ImapLoginType BestLoginType()
    {
      if (Supports(ImapAuthenticationMethod.DigestMD5))
        return ImapLoginType.DigestMD5;

      if (Supports(ImapAuthenticationMethod.CramMD5))
        return ImapLoginType.CramMD5;

      if (Supports(ImapAuthenticationMethod.Plain))
        return ImapLoginType.Plain;

      if (Supports(ImapAuthenticationMethod.Login))
        return ImapLoginType.Login;

      return ImapLoginType.None;
    }
  }
}
