namespace Lanlavik.Data.Internal.Util
{
    /// <summary>Specifies the type of RTF stylesheets.</summary>
    public enum RtfStyleSheetType
    {
        /// <summary>Ordinary undefined stylesheet.</summary>
        None,

        /// <summary>Character stylesheet.</summary>
        Character,

        /// <summary>Paragraph stylesheet.</summary>
        Paragraph,

        /// <summary>Section stylesheet.</summary>
        Section,

        /// <summary>Table stylesheet.</summary>
        Table
    }

    /// <summary>Specifies text alignment.</summary>
    public enum TextAlignment
    {
        /// <summary>Left aligned.</summary>
        Left,

        /// <summary>Right aligned.</summary>
        Right,

        /// <summary>Centered.</summary>
        Centered,

        /// <summary>Justified.</summary>
        Justified
    }
}
