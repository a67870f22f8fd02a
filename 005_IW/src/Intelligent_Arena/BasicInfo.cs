/*
 * Holds plain game data with no logic: shared static dictionaries that map element names to
 * counts, and value-type records for a damage hit, an enemy, a placed object and on-screen text.
 * Other code fills and reads these fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Intelligent_Arena
{
    class ElementName
    {
        /// <summary>
        /// Each field is one shared, non-readonly instance, so any caller that adds to or edits it
        /// changes it for every later reader.
        /// </summary>
        internal static Dictionary<string, int> Frost = new Dictionary<string, int>() { { "Frost", 1 } };
        internal static Dictionary<string, int> FrostBurn = new Dictionary<string, int>() { { "Frost", 1 }, { "Burn", 1 } };
        internal static Dictionary<string, int> FrostElectro = new Dictionary<string, int>() { { "Frost", 1 }, { "Electro", 1 } };
        internal static Dictionary<string, int> Burn = new Dictionary<string, int>() { { "Burn", 1 } };
        internal static Dictionary<string, int> BurnElectro = new Dictionary<string, int>() { { "Burn", 1 }, { "Electro", 1 } };
        internal static Dictionary<string, int> Electro = new Dictionary<string, int>() { { "Electro", 1 } };
        /// <summary>
        /// The only entry here with a count above one: a single element tallied three times.
        /// </summary>
        internal static Dictionary<string, int> Overcharge = new Dictionary<string, int>() { { "Electro", 3 } };
    }

    /// <summary>
    /// As a struct, a Damage is copied on assignment, so editing a copy leaves the original
    /// unchanged.
    /// </summary>
    struct Damage
    {
        public Vector2 Position;

        public int Amount;

        public int Origin; // Enemy or Player, eg: 0 = player, 1 = enemy, used for counting combos
        public int Effect; // 0 = none, 1 = knockback, 2 = dash, 3 = knockup
        public int EffectAmount;
        public int Angle;
        public int ResetCD;
        
        public bool ComboGenerating;
        public bool Ranged;
    }

    struct EnemyInfo
    {
        public string Type;
        public int Aggro;
        public Vector2 Position;
    }

    struct ObjectInfo
    {
        public string Type;
        public string Target;
        public string Label;

        public int Rotation;

        public bool Movable;
        public bool Solid;

        public Vector2 Position;
    }

    struct TextInfo
    {
        public int Label;
        public int Duration;
        public int Speed;
        public int Font;

        public int Direction;

        public Vector2 Position;
        public Vector2 Offset;
    }
}
