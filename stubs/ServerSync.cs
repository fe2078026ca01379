// Stand-in for ServerSync, which syncs configs through the game's server, not rebuilt here: it keeps what it
// is given and syncs nothing.
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync
{
    public class ConfigSync
    {
        private readonly List<object> _configEntries = new();
        private ConfigEntryBase? _lockingConfigEntry;

        public ConfigSync(string name) => Name = name;

        public string Name { get; }
        public string? DisplayName { get; set; }
        public string? CurrentVersion { get; set; }
        public string? MinimumRequiredVersion { get; set; }

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            SyncedConfigEntry<T> syncedEntry = new(configEntry);
            _configEntries.Add(syncedEntry);
            return syncedEntry;
        }

        /// <summary>
        /// The locking entry is only stored here, whereas ServerSync uses it to decide whether
        /// clients may change synced values.
        /// </summary>
        public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfigEntry) =>
            _lockingConfigEntry = lockingConfigEntry;
    }

    public class SyncedConfigEntry<T>
    {
        public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

        public ConfigEntry<T> SourceConfig { get; }
        public bool SynchronizedConfig { get; set; } = true;
    }
}
