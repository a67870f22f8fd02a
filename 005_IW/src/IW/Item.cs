using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace IW
{
    /// <summary>
    /// An object of the level (wall block, end platform, rock, ball, button, door, reset pad).
    /// PlayEngine moves TilePosition and sets State; Update brings Position after it: a pushed
    /// ball rolls to its new tile, and an open door (State 1) sinks to Z = -7, where it no longer
    /// blocks its tile, and rises again when it closes.
    /// </summary>
    class Item
    {
        /// <summary>
        /// World units per tile, as for the hero and the enemies.
        /// </summary>
        const int Tile = 8;
        const float OpenDoorZ = -7;

        public string Type;
        public string Label;
        public string Target;
        public Vector2 TilePosition;
        public Vector2 StartPosition;
        public Vector3 Position;
        public Vector3 Rotation;
        /// <summary>
        /// 0 released or closed, 1 pressed or open.
        /// </summary>
        public int State;
        /// <summary>
        /// Direction of the last push, 1 to 4 as in PlayEngine.
        /// </summary>
        public int Action;
        public bool Movable;
        public Model Model;
        public AnimationPlayer Animate;
        public float Scale;
        float Speed;

        public Item(Model model, Vector2 tilePosition, float speed, float scale, bool movable, float rotation, string type, string label, string target)
        {
            Model = model;
            TilePosition = tilePosition;
            StartPosition = tilePosition;
            Speed = speed;
            Scale = scale;
            Movable = movable;
            Type = type;
            Label = label;
            Target = target;
            State = 0;
            Action = 0;
            Rotation = new Vector3(0, 0, rotation);
            // A ball rests half a tile high, as the Reset pad puts it back.
            Position = new Vector3(tilePosition.X, tilePosition.Y, type == "Ball" ? 0.5f : 0) * Tile;
            SkinningData skinningData = model == null ? null : model.Tag as SkinningData;
            if (skinningData != null)
            {
                Animate = new AnimationPlayer(skinningData);
                foreach (AnimationClip clip in skinningData.AnimationClips.Values)
                {
                    Animate.StartClip(clip);
                    break;
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            if (Animate != null && Animate.CurrentClip != null)
                Animate.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            Position.X = Approach(Position.X, TilePosition.X * Tile, Speed);
            Position.Y = Approach(Position.Y, TilePosition.Y * Tile, Speed);
            if (Type == "Door")
                Position.Z = Approach(Position.Z, State == 1 ? OpenDoorZ : 0, Speed);
        }

        static float Approach(float value, float target, float step)
        {
            if (value < target)
                return value + step < target ? value + step : target;
            return value - step > target ? value - step : target;
        }
    }
}
