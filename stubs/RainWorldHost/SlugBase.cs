// Stand-in for SlugBase 2: characters are read from their JSON file, and a player feature is the value under
// its id in the "features" object of the player's character.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace SlugBase
{
    public class SlugBaseCharacter
    {
        public static readonly Dictionary<string, SlugBaseCharacter> Registry = new Dictionary<string, SlugBaseCharacter>();

        public string Id;
        public Dictionary<string, object> Features = new Dictionary<string, object>();

        /// <summary>Reads a character file such as slugbase/IW.json and registers it under its "id".</summary>
        public static SlugBaseCharacter Load(string path)
        {
            var json = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(path));
            var character = new SlugBaseCharacter { Id = (string)json["id"] };
            if (json.TryGetValue("features", out object features)) character.Features = (Dictionary<string, object>)features;
            Registry[character.Id] = character;
            return character;
        }
    }
}

namespace SlugBase.Features
{
    public class PlayerFeature<T>
    {
        public readonly string Id;
        private readonly Func<object, T> convert;

        public PlayerFeature(string id, Func<object, T> convert) { Id = id; this.convert = convert; }

        public bool TryGet(Player player, out T value)
        {
            value = default;
            if (player?.SlugCatClass == null || !SlugBaseCharacter.Registry.TryGetValue(player.SlugCatClass.value, out var character)
                || !character.Features.TryGetValue(Id, out object raw)) return false;
            value = convert(raw);
            return true;
        }
    }

    public static class FeatureTypes
    {
        public static PlayerFeature<bool> PlayerBool(string id) => new PlayerFeature<bool>(id, o => Convert.ToBoolean(o));
        public static PlayerFeature<float> PlayerFloat(string id) => new PlayerFeature<float>(id, o => Convert.ToSingle(o));
    }
}
