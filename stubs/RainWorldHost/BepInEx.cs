// Stand-in for BepInEx 5, the mod loader: the plugin base class, its attribute, and a loader that plays the
// part of BepInEx's chainloader with Unity's lifecycle calls (constructor, then Awake and OnEnable).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; }
        protected BaseUnityPlugin() { Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name); }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly Dictionary<string, BaseUnityPlugin> Plugins = new Dictionary<string, BaseUnityPlugin>();

        /// <summary>Creates the plugin named by its [BepInPlugin] attribute and sends it Unity's start messages.</summary>
        public static BaseUnityPlugin Load(Type pluginType)
        {
            BepInPlugin info = pluginType.GetCustomAttribute<BepInPlugin>()
                ?? throw new ArgumentException(pluginType + " has no BepInPlugin attribute");
            var plugin = (BaseUnityPlugin)Activator.CreateInstance(pluginType);
            Plugins[info.GUID] = plugin;
            Send(plugin, "Awake");
            Send(plugin, "OnEnable");
            return plugin;
        }

        /// <summary>One Unity frame: each plugin's Update message.</summary>
        public static void Frame()
        {
            foreach (BaseUnityPlugin plugin in Plugins.Values) Send(plugin, "Update");
        }

        private static void Send(object target, string message) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public readonly string SourceName;
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void LogInfo(object data) => UnityEngine.Debug.Log($"[{SourceName}] {data}");
    }
}
