/*
 * Describes one folder from an IMAP LIST reply: its decoded name, its hierarchy separator and its
 * flags, with CanSelect and HasChildren derived from those flags. Parse reads the three fields of
 * a reply line, and CompareTo sorts folders by name without regard to case.
 */
using System;
using System.Collections.Generic;

using Limilabs.Client.IMAP.Response;
using Limilabs.Encoding2;

namespace Limilabs.Client.IMAP
{
  [Serializable]
  public class FolderInfo : IComparable<FolderInfo>
  {
    public string Name { get; private set; }

    public char? SeparatorCharacter { get; private set; }

    public List<FolderFlag> Flags { get; private set; }

    public bool CanSelect
    {
      get { return !Flags.Contains(FolderFlag.NoSelect); }
    }

    /// <summary>
    /// Some servers are unable to determine if the folder has children, so the value can be null.
    /// </summary>
    public bool? HasChildren
    {
      get
      {
        // The negative flags are checked first, so a list holding both HasNoChildren and
        // HasChildren yields false.
        if (Flags.Contains(FolderFlag.HasNoChildren))
          return false;

        if (Flags.Contains(FolderFlag.NoInferiors))
          return false;

        if (Flags.Contains(FolderFlag.HasChildren))
          return true;

        return null;
      }
    }

    internal FolderInfo(string name, char? separatorCharacter, List<string> flags)
    : this(name, separatorCharacter, flags.ConvertAll(x => new FolderFlag(x))) { }

    internal FolderInfo(string name, char? separatorCharacter, List<FolderFlag> flags)
    {
      this.Name = name;
      this.SeparatorCharacter = separatorCharacter;
      this.Flags = flags;
    }

    internal FolderInfo(string name, char? separatorCharacter)
    : this(name, separatorCharacter, new List<FolderFlag>()) { }

    internal static FolderInfo Parse(string line)
    {
      var folder = ParenthesesTreeElement.ParseChildren(line);

      List<FolderFlag> flags = folder[0].Children.ConvertAll(x => new FolderFlag(x.Value));
      // A NIL separator becomes null; otherwise only the first character of the value is kept.
      // Folder names arrive in IMAP modified UTF-7 and are decoded here.
      char? separatorCharacter = !folder[1].IsNIL() ? (char?)folder[1].Value[0] : null;
      string name = new ImapUTF7().Decode(folder[2].Value);

      return new FolderInfo(name, separatorCharacter, flags);
    }

    internal string GetNameWithSeparator()
    {
      if (SeparatorCharacter == null)
        return Name;
      
      // For separator '/' and name "INBOX" this gives "INBOX/".
      return Name + SeparatorCharacter;
    }

    public int CompareTo(FolderInfo other)
    {
      // A null folder sorts before any other.
      if (other == null)
        return 1;

      return String.Compare(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
    }
  }
}
