using Microsoft.Xna.Framework;

namespace IW
{
    /// <summary>
    /// A floating text in the level (damage, heals, streaks and level messages). Step counts the
    /// frames it has been shown; PlayEngine removes it once Step passes Duration.
    /// </summary>
    class Text
    {
        public string Label;
        public Vector3 Position;
        public int Step;
        public int Direction;
        public int Speed;
        public Color Color;
        public int Font;
        public int Duration;
        public Vector2 Offset;

        public Text(string label, Vector3 position, int direction, int speed, Color color, int font, int duration, Vector2 offset)
        {
            Label = label;
            Position = position;
            Direction = direction;
            Speed = speed;
            Color = color;
            Font = font;
            Duration = duration;
            Offset = offset;
            Step = 0;
        }
    }
}
