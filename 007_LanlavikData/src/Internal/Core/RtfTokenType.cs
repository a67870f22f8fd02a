namespace Lanlavik.Data.Internal.Core
{
    /// <summary>Specifies the type token within an RTF document.</summary>
    public enum RtfTokenType
    {
        /// <summary>Undefined token type.</summary>
        None,

        /// <summary>Keyword token.</summary>
        Keyword,

        /// <summary>Control token.</summary>
        Control,

        /// <summary>Text token.</summary>
        Text,

        /// <summary>End-of-file token.</summary>
        Eof,

        /// <summary><see cref="RtfWriter"/> only. Indicates the start of an array of tokens to be treated as one group in formatting logic.</summary>
        GroupStart,

        /// <summary><see cref="RtfWriter"/> only. Indicates the end of an array of tokens to be treated as one group in formatting logic.</summary>
        GroupEnd
    }
}
