using UnityEngine;

namespace IW
{
    /// <summary>
    /// A glyph of the typing toy: the game's glyph label, coloured and placed by IWModule.TypingUpdate.
    /// </summary>
    public class CustomGlyphLabel : GlyphLabel
    {
        public CustomGlyphLabel(Vector2 pos, string text) : base(pos, text)
        {
        }

        /// <summary>
        /// Glyphs of minLength to maxLength characters with a fresh seed; pass a seed to the
        /// four-argument form to repeat a string.
        /// </summary>
        public static string RandomString(int minLength, int maxLength, bool cyrillic)
        {
            return RandomString(minLength, maxLength, Random.Range(0, int.MaxValue), cyrillic);
        }
    }
}
