// Stand-in for the BepInEx 5 mod loader: plugin base class, attributes, config and log.
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin(string guid, string name, string version) : System.Attribute;

    public sealed class BepInDependency(string guid, BepInDependency.DependencyFlags flags) : System.Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new();
        protected ManualLogSource Logger { get; } = new();
    }

    public sealed class ManualLogSource { public void LogWarning(object data) => System.Console.WriteLine($"[Warning] {data}"); }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile : List<ConfigEntryBase>
    {
        /// <summary>
        /// Unlike BepInEx, which keeps one entry per section and key and returns the existing entry
        /// on a repeat bind, this stub ignores the section and adds a new entry on every call.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            var entry = new ConfigEntry<T>(key, description, defaultValue!);
            Add(entry);
            return entry;
        }
    }

    public sealed record ConfigDescription(string Description, object? AcceptableValues, params object?[] Tags);

    public abstract class ConfigEntryBase(string key, ConfigDescription description, object value)
    {
        public string Key => key;
        public ConfigDescription Description => description;
        public object BoxedValue { get; set; } = value;
    }

    public sealed class ConfigEntry<T>(string key, ConfigDescription description, object value) : ConfigEntryBase(key, description, value)
    {
        public T Value => (T)BoxedValue;
    }
}

namespace HarmonyLib
{
    // BepInEx's Harmony call, made with Lib.Harmony's UnpatchAll(id).
    public static class HarmonyExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
