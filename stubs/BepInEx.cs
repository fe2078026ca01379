// Stand-in for the BepInEx loader's API that SimpleTrader calls: the plug-in attribute and base class, the
// paths, the .cfg file with its entries, and the log. The loader itself is the host's part (see example/).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and version are dropped here, while BepInEx keeps them as the attribute's Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) => GUID = guid;

        public string GUID { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var plugin = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, plugin.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } =
            Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public static class ThreadingHelper
    {
        // There is no Unity main thread here: each call runs at once, on the caller's thread.
        public static ISynchronizeInvoke SynchronizingObject { get; } = new ImmediateInvoke();

        private class ImmediateInvoke : ISynchronizeInvoke
        {
            public bool InvokeRequired => false;
            public IAsyncResult BeginInvoke(Delegate method, object[] args) => Task.FromResult(Invoke(method, args));
            public object? EndInvoke(IAsyncResult result) => ((Task<object?>)result).Result;
            public object? Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string _path;
        private readonly List<ConfigEntryBase> _entries = new();
        private Dictionary<(string, string), string> _values;

        public ConfigFile(string path)
        {
            _path = path;
            _values = Read();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            ConfigEntry<T> entry = new(section, key, defaultValue, description);
            // Each call adds a new entry, even for a section and key already bound, whereas
            // BepInEx returns the existing entry.
            if (_values.TryGetValue((section, key), out string text)) entry.ValueText = text;
            _entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            StringBuilder text = new();
            foreach (IGrouping<string, ConfigEntryBase> section in _entries.GroupBy(entry => entry.Section))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();
                foreach (ConfigEntryBase entry in section)
                    text.AppendLine("## " + entry.Description.Description)
                        .AppendLine($"{entry.Key} = {entry.ValueText}").AppendLine();
            }

            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path, text.ToString());
        }

        // Throws where a value in the file can't be read as its entry's type.
        public void Reload()
        {
            // Raises no event after reloading, unlike BepInEx, whose ConfigFile raises
            // ConfigReloaded.
            _values = Read();
            foreach (ConfigEntryBase entry in _entries)
                if (_values.TryGetValue((entry.Section, entry.Key), out string text)) entry.ValueText = text;
        }

        private Dictionary<(string, string), string> Read()
        {
            Dictionary<(string, string), string> values = new();
            if (!File.Exists(_path)) return values;
            string section = "";
            foreach (string line in File.ReadAllLines(_path).Select(line => line.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && equals > 0)
                    values[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }

            return values;
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, ConfigDescription description)
        {
            Section = section;
            Key = key;
            Description = description;
        }

        public string Section { get; }
        public string Key { get; }
        public ConfigDescription Description { get; }

        // The value as the .cfg file holds it.
        internal abstract string ValueText { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private static readonly TypeConverter Converter = TypeDescriptor.GetConverter(typeof(T));

        internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
            : base(section, key, description) => Value = defaultValue;

        /// <summary>
        /// A plain property here, whereas in BepInEx setting Value clamps it to the acceptable
        /// values, raises SettingChanged and, by default, saves the file.
        /// </summary>
        public T Value { get; set; }

        internal override string ValueText
        {
            get => Converter.ConvertToInvariantString(Value);
            set => Value = (T)Converter.ConvertFromInvariantString(value);
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase? acceptableValues = null,
            params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
            Tags = tags;
        }

        public string Description { get; }
        public AcceptableValueBase? AcceptableValues { get; }
        public object[] Tags { get; }
    }

    public abstract class AcceptableValueBase
    {
        /// <summary>
        /// The value type is ignored here, while BepInEx keeps it as ValueType.
        /// </summary>
        protected AcceptableValueBase(Type valueType)
        {
        }

        public abstract object Clamp(object value);
        public abstract bool IsValid(object value);
        public abstract string ToDescriptionString();
    }

    public class KeyboardShortcut
    {
        // The keys that this console knows.
        public static readonly IEnumerable<ConsoleKey> AllKeyCodes = (ConsoleKey[])Enum.GetValues(typeof(ConsoleKey));
    }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }

    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }
        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);
        private void Log(string level, object data) => Console.WriteLine($"[{level,-5}:{SourceName}] {data}");
    }
}
