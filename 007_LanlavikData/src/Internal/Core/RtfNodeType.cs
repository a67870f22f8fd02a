namespace Lanlavik.Data.Internal.Core
{
    /// <summary>Specifies the type node of a interpreted RTF document.</summary>
    public enum RtfNodeType
    {
        /// <summary><see cref="RtfTree"/>Parser only. Indicates the root node, as a parent to the uppermost RTF group.</summary>
        Root = 0,

        /// <summary>RTF control word.</summary>
        Keyword = 1,

        /// <summary>RTF control symbol.</summary>
        Control = 2,

        /// <summary>Text.</summary>
        Text = 3,

        /// <summary>RTF group. A curly opening brace.</summary>
        Group = 4,

        /// <summary>
        /// Not defined.
        /// </summary>
        None = 5
    }
}
