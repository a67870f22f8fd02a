using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Lanlavik.Drawing;
using Lanlavik.Data.Internal.Core;

namespace Lanlavik.Data
{
	/// <summary>
    /// Assistant de manipulation du format RTF : extraction de texte
    /// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "RTF")]
	public static class RTFHelper
	{
        /// <summary>
        /// Extrait un texte depuis une charchaine encodée en RTF.
        /// </summary>
        /// <param name="rtf">Chaine RTF.</param>
        /// <returns>Texte sans format.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "RTF")]
		public static string RTFToText(string rtf)
		{
            // Line breaks are dropped, not turned into spaces, so words on either side of a break
            // join together.
            string text = RTFToTextWithLineTags(rtf);
            if (!string.IsNullOrEmpty(text))
                text = text.Replace("\r\n", "");
            return text;
		}

        /// <summary>
        /// Extrait un texte depuis une charchaine encodée en RTF, en y intégrant les retours à la ligne.
        /// </summary>
        /// <param name="rtf">Chaine RTF.</param>
        /// <returns>Texte sans format.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "RTF")]
		public static string RTFToTextWithLineTags(string rtf)
		{
			// Text without the RTF header is returned unchanged, so plain text and RTF can both be
			// passed in.
			if (!IsRtf(rtf)) return rtf; // pour être compatible avec RTF et TEXT

			RtfTree rt = new RtfTree();
			rt.LoadRtfText(rtf);
			return rt.Text;
		}

        /// <summary>
        /// Indique si le texte donné commence par la balise RTF.
        /// </summary>
        /// <param name="text">Texte à tester.</param>
        /// <returns>Retourne vrai si le texte donné commence par la balise RTF.</returns>
		public static bool IsRtf(string text)
		{
			// The check is only on the prefix and ignores case; null is treated as not RTF.
			return (text != null && text.StartsWith(@"{\rtf", StringComparison.OrdinalIgnoreCase));
		}
        
		/// <summary>
		/// Permet de restorer le paragraphe
		/// </summary>
		/// <param name="content">contenu à restorer</param>
		/// <returns>contenu restoré </returns>
		public static string RestoreParagraph(string content)
		{
			// Gives each paragraph reset a space-after of 200; the removals below also strip any
			// \sa0 or \sb0 already present.
			content = Regex.Replace(content, @"\\pard(?![a-zA-Z])", @"\pard\sa200");

			//We delete \sa0 and \sb0
			content = content.Replace(@"\sa0", @"");
			// Plain text replacement: any control word that merely starts with \sb0 also loses
			// those characters.
			content = content.Replace(@"\sb0", @"");

			return content;
		}

	}
}
