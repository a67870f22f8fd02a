// Stand-in for the game's assembly (Rain World Downpour, Assembly-CSharp): extensible enums, RWCustom maths,
// the RainWorld object, the mod manager and the Remix options menu. Plain objects: the game's logic is not here.
using System;
using System.Collections.Generic;
using System.Linq;
using Menu.Remix.MixedUI;
using UnityEngine;

/// <summary>An extensible enum: a named value; registered names get an index within their type.</summary>
public abstract class ExtEnum<T> where T : ExtEnum<T>
{
    private static readonly List<string> registered = new List<string>();

    public readonly string value;

    protected ExtEnum(string value, bool register = false)
    {
        this.value = value;
        lock (registered) if (register && !registered.Contains(value)) registered.Add(value);
    }

    public int Index { get { lock (registered) return registered.IndexOf(value); } }
    public void Unregister() { lock (registered) registered.Remove(value); }

    public override bool Equals(object obj) => obj is T other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public override string ToString() => value;
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
    }

    public static class Custom
    {
        public static RainWorld rainWorld;

        /// <summary>Degrees to a unit vector, 0 pointing up and 90 to the right.</summary>
        public static Vector2 DegToVec(float deg)
        {
            double rad = deg * Math.PI / 180.0;
            return new Vector2((float)Math.Sin(rad), (float)Math.Cos(rad));
        }
        public static float VecToDeg(Vector2 v) => (float)(Math.Atan2(v.x, v.y) * 180.0 / Math.PI);
        public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);
        public static float AimFromOneVectorToAnother(Vector2 from, Vector2 to) => VecToDeg(to - from);
        public static float Dist(Vector2 a, Vector2 b) => Vector2.Distance(a, b);
        public static Vector2 DirVec(Vector2 from, Vector2 to) => (to - from).normalized;
        public static Vector2 PerpendicularVector(Vector2 v) => new Vector2(-v.y, v.x).normalized;

        /// <summary>An S-shaped ease from 0 to 1; smaller k gives a steeper middle.</summary>
        public static float SCurve(float x, float k)
        {
            x = Mathf.Clamp01(x);
            return x < 0.5f ? 0.5f * Mathf.Pow(2f * x, 1f / k) : 1f - 0.5f * Mathf.Pow(2f * (1f - x), 1f / k);
        }

        /// <summary>Lerps toward the target, then steps at least tick further toward it without passing it.</summary>
        public static float LerpAndTick(float from, float to, float lerp, float tick)
        {
            float v = from + (to - from) * lerp;
            return v < to ? Math.Min(v + tick, to) : Math.Max(v - tick, to);
        }
    }
}

public class FShaderTable
{
    private readonly Dictionary<string, FShader> shaders = new Dictionary<string, FShader>();
    public FShader this[string name] => shaders.TryGetValue(name, out var s) ? s : shaders[name] = new FShader(name);
}

public class InGameTranslator
{
    /// <summary>
    /// Returns the text unchanged, unlike the game, which looks it up for the current language.
    /// </summary>
    public string Translate(string s) => s;
}

public class Options
{
    public Vector2 SafeScreenOffset;
}

public class RainWorld : MonoBehaviour
{
    public FShaderTable Shaders = new FShaderTable();
    public InGameTranslator inGameTranslator = new InGameTranslator();
    public Options options = new Options();
    public bool ExpeditionMode;

    /// <summary>
    /// The body handed to the wrapper is empty, so none of the game's own mod initialisation runs
    /// here.
    /// </summary>
    public void OnModsInit() => On.RainWorld.Wrap_OnModsInit(self => { })(this);
    public void OnModsDisabled(ModManager.Mod[] newlyDisabledMods) => On.RainWorld.Wrap_OnModsDisabled((self, mods) => { })(this, newlyDisabledMods);
}

public static class ModManager
{
    /// <summary>
    /// Fixed to true here, while in the game it tells whether the More Slugcats expansion is
    /// active.
    /// </summary>
    public static bool MSC = true;
    public static bool CoopAvailable;

    public class Mod
    {
        public string id;
    }
}

public static class MachineConnector
{
    public static readonly Dictionary<string, OptionInterface> RegisteredOIs = new Dictionary<string, OptionInterface>();
    public static void SetRegisteredOI(string modID, OptionInterface oi) => RegisteredOIs[modID] = oi;
}

public class ConfigurableInfo { }

public class Configurable<T>
{
    public readonly string key;
    public readonly T defaultValue;
    public T Value;
    public Configurable(string key, T defaultValue) { this.key = key; this.defaultValue = defaultValue; Value = defaultValue; }
}

public class ConfigHolder
{
    public readonly List<object> configurables = new List<object>();
    public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info = null)
    {
        var c = new Configurable<T>(key, defaultValue);
        configurables.Add(c);
        return c;
    }
}

/// <summary>A mod's page in the Remix menu; the menu calls Initialize when it builds the page.</summary>
public class OptionInterface
{
    public ConfigHolder config = new ConfigHolder();
    public OpTab[] Tabs;
    public virtual void Initialize() { }
}

namespace Menu.Remix.MixedUI
{
    public class UIelement
    {
        public Vector2 pos;
        public string description;
    }

    public class UIconfig : UIelement
    {
        public readonly object cfgEntry;
        public UIconfig(object cfgEntry, Vector2 pos) { this.cfgEntry = cfgEntry; this.pos = pos; }
    }

    public class OpTab
    {
        public readonly OptionInterface owner;
        public readonly string name;
        public readonly List<UIelement> items = new List<UIelement>();
        public OpTab(OptionInterface owner, string name = "") { this.owner = owner; this.name = name; }
        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpLabel : UIelement
    {
        public string text;
        public bool bigText;
        public OpLabel(float posX, float posY, string text = "TEXT", bool bigText = false) { pos = new Vector2(posX, posY); this.text = text; this.bigText = bigText; }
    }

    public class OpCheckBox : UIconfig
    {
        public OpCheckBox(Configurable<bool> config, Vector2 pos) : base(config, pos) { }
    }

    public class OpSlider : UIconfig
    {
        public int min, max, length;
        public bool vertical;
        public OpSlider(Configurable<int> config, Vector2 pos, int length, bool vertical = false) : base(config, pos) { this.length = length; this.vertical = vertical; }
    }

    public struct ListItem
    {
        public string name, displayName;
        public int value;
        public ListItem(string name, string displayName, int value = 0) { this.name = name; this.displayName = displayName; this.value = value; }
    }

    public class OpListBox : UIconfig
    {
        public readonly List<ListItem> items;
        /// <summary>
        /// Keeps only the config, the position and the item list; the width, line count and
        /// direction are ignored here, while the Remix list box lays itself out by them.
        /// </summary>
        public OpListBox(Configurable<string> config, Vector2 pos, float width, List<ListItem> list, int lineCount = 5, bool downward = true) : base(config, pos) { items = list; }
    }

    public class OpKeyBinder : UIconfig
    {
        public enum BindController { AnyController, Controller1, Controller2, Controller3, Controller4 }
        public Vector2 size;
        /// <summary>
        /// Keeps the size but ignores bigText and the controller choice, so every binder here
        /// behaves as if bound to any controller.
        /// </summary>
        public OpKeyBinder(Configurable<KeyCode> config, Vector2 pos, Vector2 size, bool bigText = true, BindController controller = BindController.AnyController) : base(config, pos) { this.size = size; }
    }
}
