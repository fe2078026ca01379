/*
 * Adds configurable buy and sell entries to the game's trader through a BepInEx plug-in. Awake
 * binds ten buy slots and ten sell slots as config entries and registers each with ServerSync.
 * Only after that does it apply the Harmony patches, so the patch never reads an unbound entry.
 * Every time the trader's item list is requested, the postfix appends each enabled buy slot whose
 * global key is "none" or already set. It then writes each enabled sell slot's value onto that
 * item prefab. A file watcher reloads the config whenever the .cfg file changes on disk, so edits
 * take effect at the next list request.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using JetBrains.Annotations;
using ServerSync;
using UnityEngine;
using Logger = BepInEx.Logging.Logger;

namespace SimpleTrader
{
    /// <summary>
    /// The GUID built from Author and ModName also names the Harmony instance, the ConfigSync
    /// channel and the config file, so changing it moves all three.
    /// </summary>
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class SimpleTraderPlugin : BaseUnityPlugin
    {
        internal const string ModName = "SimpleTrader";
        internal const string ModVersion = "0.0.4";
        internal const string Author = "cytelor";
        private const string ModGUID = Author + "." + ModName;
        private static string ConfigFileName = ModGUID + ".cfg";
        /// <summary>
        /// The path is joined by hand from BepInEx's config folder and the file name.
        /// ReadConfigValues uses it to check the file still exists before reloading.
        /// </summary>
        private static string ConfigFileFullPath = Paths.ConfigPath + Path.DirectorySeparatorChar + ConfigFileName;
        internal static string ConnectionError = "";
        public static readonly ManualLogSource SimpleTraderLogger =
            Logger.CreateLogSource(ModName);

        /// <summary>
        /// Harmony instance keyed by the plug-in GUID; PatchAll in Awake uses it to apply every
        /// patch class in this assembly.
        /// </summary>
        private readonly Harmony _harmony = new(ModGUID);

        /// <summary>
        /// MinimumRequiredVersion equals CurrentVersion, so ServerSync's version check expects
        /// peers to run at least this same version before config values are exchanged.
        /// </summary>
        private static readonly ConfigSync ConfigSync = new(ModGUID)
            { DisplayName = ModName, CurrentVersion = ModVersion, MinimumRequiredVersion = ModVersion };
        
        public Texture2D tex;
        private Sprite mySprite;
        private SpriteRenderer sr;

        
        /// <summary>
        /// Sell slots: each triple of toggle, prefab name and value feeds one SetItemValue call in
        /// the postfix. Slot N here is unrelated to buy slot N.
        /// </summary>
        public static ConfigEntry<Toggle> V1Toggle = null!;
        public static ConfigEntry<string> V1Prefab = null!;
        public static ConfigEntry<int> V1Value = null!;
        public static ConfigEntry<Toggle> V2Toggle = null!;
        public static ConfigEntry<string> V2Prefab = null!;
        public static ConfigEntry<int> V2Value = null!;
        public static ConfigEntry<Toggle> V3Toggle = null!;
        public static ConfigEntry<string> V3Prefab = null!;
        public static ConfigEntry<int> V3Value = null!;
        public static ConfigEntry<Toggle> V4Toggle = null!;
        public static ConfigEntry<string> V4Prefab = null!;
        public static ConfigEntry<int> V4Value = null!;
        public static ConfigEntry<Toggle> V5Toggle = null!;
        public static ConfigEntry<string> V5Prefab = null!;
        public static ConfigEntry<int> V5Value = null!;
        public static ConfigEntry<Toggle> V6Toggle = null!;
        public static ConfigEntry<string> V6Prefab = null!;
        public static ConfigEntry<int> V6Value = null!;
        public static ConfigEntry<Toggle> V7Toggle = null!;
        public static ConfigEntry<string> V7Prefab = null!;
        public static ConfigEntry<int> V7Value = null!;
        public static ConfigEntry<Toggle> V8Toggle = null!;
        public static ConfigEntry<string> V8Prefab = null!;
        public static ConfigEntry<int> V8Value = null!;
        public static ConfigEntry<Toggle> V9Toggle = null!;
        public static ConfigEntry<string> V9Prefab = null!;
        public static ConfigEntry<int> V9Value = null!;
        public static ConfigEntry<Toggle> V10Toggle = null!;
        public static ConfigEntry<string> V10Prefab = null!;
        public static ConfigEntry<int> V10Value = null!;
        
        
        

        /// <summary>
        /// When this locking entry is On, ServerSync keeps clients from changing synced entries
        /// locally; only server admins can change them.
        /// </summary>
        private static ConfigEntry<Toggle> _serverConfigLocked = null!;
        /// <summary>
        /// Buy slots one to ten. Each slot spreads over five entries that sit in separate field
        /// groups: toggle, prefab name, required global key, price and stack amount. The postfix
        /// reads all five for the same slot.
        /// </summary>
        private static ConfigEntry<Toggle> ItemOneToggle = null!;
        private static ConfigEntry<Toggle> ItemTwoToggle = null!;
        private static ConfigEntry<Toggle> ItemThreeToggle = null!;
        private static ConfigEntry<Toggle> ItemFourToggle = null!;
        private static ConfigEntry<Toggle> ItemFiveToggle = null!;
        private static ConfigEntry<string> ItemOne = null!;
        private static ConfigEntry<string> ItemTwo = null!;
        private static ConfigEntry<string> ItemThree = null!;
        private static ConfigEntry<string> ItemFour = null!;
        private static ConfigEntry<string> ItemFive = null!;
        private static ConfigEntry<string> ItemOneKey = null!;
        private static ConfigEntry<string> ItemTwoKey = null!;
        private static ConfigEntry<string> ItemThreeKey = null!;
        private static ConfigEntry<string> ItemFourKey = null!;
        private static ConfigEntry<string> ItemFiveKey = null!;
        private static ConfigEntry<int> ItemOnePrice = null!;
        private static ConfigEntry<int> ItemTwoPrice = null!;
        private static ConfigEntry<int> ItemThreePrice = null!;
        private static ConfigEntry<int> ItemFourPrice = null!;
        private static ConfigEntry<int> ItemFivePrice = null!;
        private static ConfigEntry<int> ItemOneAmount = null!;
        private static ConfigEntry<int> ItemTwoAmount = null!;
        private static ConfigEntry<int> ItemThreeAmount = null!;
        private static ConfigEntry<int> ItemFourAmount = null!;
        private static ConfigEntry<int> ItemFiveAmount = null!;
        private static ConfigEntry<Toggle> ItemSixToggle = null!;
        private static ConfigEntry<Toggle> ItemSevenToggle = null!;
        private static ConfigEntry<Toggle> ItemEightToggle = null!;
        private static ConfigEntry<Toggle> ItemNineToggle = null!;
        private static ConfigEntry<Toggle> ItemTenToggle = null!;
        private static ConfigEntry<string> ItemSix = null!;
        private static ConfigEntry<string> ItemSeven = null!;
        private static ConfigEntry<string> ItemEight = null!;
        private static ConfigEntry<string> ItemNine = null!;
        private static ConfigEntry<string> ItemTen = null!;
        private static ConfigEntry<string> ItemSixKey = null!;
        private static ConfigEntry<string> ItemSevenKey = null!;
        private static ConfigEntry<string> ItemEightKey = null!;
        private static ConfigEntry<string> ItemNineKey = null!;
        private static ConfigEntry<string> ItemTenKey = null!;
        private static ConfigEntry<int> ItemSixPrice = null!;
        private static ConfigEntry<int> ItemSevenPrice = null!;
        private static ConfigEntry<int> ItemEightPrice = null!;
        private static ConfigEntry<int> ItemNinePrice = null!;
        private static ConfigEntry<int> ItemTenPrice = null!;
        private static ConfigEntry<int> ItemSixAmount = null!;
        private static ConfigEntry<int> ItemSevenAmount = null!;
        private static ConfigEntry<int> ItemEightAmount = null!;
        private static ConfigEntry<int> ItemNineAmount = null!;
        private static ConfigEntry<int> ItemTenAmount = null!;
        
        /// <summary>
        /// Runs once when BepInEx loads the plug-in. Each config call binds an entry under a
        /// section and key in the .cfg file. If the file already holds a value, that value is used
        /// instead of the default shown here.
        /// </summary>
        public void Awake()
        {
            // The locking entry is bound and registered first, ahead of every other entry.
            _serverConfigLocked = config("2 - Server Sync", "Lock Configuration", Toggle.On,
                "If on, the configuration is locked and can be changed by server admins only.");
            ConfigSync.AddLockingConfigEntry(_serverConfigLocked);
         
            // Buy slot 1 defaults to a stack of 1 QueenBee for 500 with no key requirement. The
            // later slots follow the same five-entry pattern with cheaper defaults.
            ItemOneToggle = config("1 - General","Toggle 1",Toggle.On,"Toggles the entry on or off");            
            ItemOne = config("1 - General", "Item 1", "QueenBee", "Prefab");
            ItemOnePrice = config("1 - General", "Item 1 Price", 500, "Price");
            ItemOneAmount = config("1 - General", "Item 1 Amount", 1, "Amount");
            // The literal "none", compared case-insensitively in the postfix, means the slot needs
            // no global key to appear.
            ItemOneKey = config("1 - General", "Global Key 1", "none", "enter a global key");
            
            ItemTwoToggle = config("1 - General","Toggle 2",Toggle.On,"Toggles the entry on or off");            
            ItemTwo = config("1 - General", "Item 2", "SurtlingCore", "Prefab");
            ItemTwoPrice = config("1 - General", "Item 2 Price", 125, "Price");
            ItemTwoAmount = config("1 - General", "Item 2 Amount", 1, "Amount");
            ItemTwoKey = config("1 - General", "Global Key  2", "none", "enter a global key");
            
            ItemThreeToggle = config("1 - General","Toggle 3",Toggle.On,"Toggles the entry on or off");            
            ItemThree = config("1 - General", "Item 3", "CopperOre", "Prefab");
            ItemThreePrice = config("1 - General", "Item 3 Price", 100, "Price");
            ItemThreeAmount = config("1 - General", "Item 3 Amount", 1, "Amount");
            ItemThreeKey = config("1 - General", "Global Key 3", "none", "enter a global key");
            
            ItemFourToggle = config("1 - General","Toggle 4",Toggle.On,"Toggles the entry on or off");            
            ItemFour = config("1 - General", "Item 4", "TinOre", "Prefab");
            ItemFourPrice = config("1 - General", "Item 4 Price", 75, "Price");
            ItemFourAmount = config("1 - General", "Item 4 Amount", 1, "Amount");
            ItemFourKey = config("1 - General", "Global Key 4", "none", "enter a global key");
            
            ItemFiveToggle = config("1 - General","Toggle 5",Toggle.On,"Toggles the entry on or off");            
            ItemFive = config("1 - General", "Item 5", "Honey", "Prefab");
            ItemFivePrice = config("1 - General", "Item 5 Price", 25, "Price");
            ItemFiveAmount = config("1 - General", "Item 5 Amount", 1, "Amount");
            ItemFiveKey = config("1 - General", "Global Key 5", "none", "enter a global key");
            
            ItemSixToggle = config("1 - General","Toggle 6",Toggle.On,"Toggles the entry on or off");            
            ItemSix = config("1 - General", "Item 6", "FineWood", "Prefab");
            ItemSixPrice = config("1 - General", "Item 6 Price", 20, "Price");
            ItemSixAmount = config("1 - General", "Item 6 Amount", 1, "Amount");
            ItemSixKey = config("1 - General", "Global Key 6", "none", "Enter a global key");
            
            ItemSevenToggle = config("1 - General","Toggle 7",Toggle.On,"Toggles the entry on or off");            
            ItemSeven = config("1 - General", "Item 7", "RawMeat", "Prefab");
            ItemSevenPrice = config("1 - General", "Item 7 Price", 5, "Price");
            ItemSevenAmount = config("1 - General", "Item 7 Amount", 1, "Amount");
            ItemSevenKey = config("1 - General", "Global Key 7", "none", "Enter a global key");
            
            ItemEightToggle = config("1 - General","Toggle 8",Toggle.On,"Toggles the entry on or off");            
            ItemEight = config("1 - General", "Item 8", "RoundLog", "Prefab");
            ItemEightPrice = config("1 - General", "Item 8 Price", 10, "Price");
            ItemEightAmount = config("1 - General", "Item 8 Amount", 1, "Amount");
            ItemEightKey = config("1 - General", "Global Key 8", "none", "Enter a global key");
            
            ItemNineToggle = config("1 - General","Toggle 9",Toggle.On,"Toggles the entry on or off");            
            ItemNine = config("1 - General", "Item 9", "Wood", "Prefab");
            ItemNinePrice = config("1 - General", "Item 9 Price", 5, "Price");
            ItemNineAmount = config("1 - General", "Item 9 Amount", 1, "Amount");
            ItemNineKey = config("1 - General", "Global Key 9", "none", "Enter a global key");
            
            ItemTenToggle = config("1 - General","Toggle 10",Toggle.On,"Toggles the entry on or off");            
            ItemTen = config("1 - General", "Item 10", "Resin", "Prefab");
            ItemTenPrice = config("1 - General", "Item 10 Price", 5, "Price");
            ItemTenAmount = config("1 - General", "Item 10 Amount", 1, "Amount");
            ItemTenKey = config("1 - General", "Global Key 10", "none", "Enter a global key");


            // Sell entries pass true for synchronizedSetting, the same as the default used by
            // every other entry, so every entry in this plug-in is server-synced.
            V1Toggle = config("2 - Sell", "Item 1 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V1Prefab = config("2 - Sell", "Item 1 Prefab", "Honey", "Prefab");
            V1Value = config("2 - Sell", "Item 1 Value", 5, "Value");
            V2Toggle = config("2 - Sell", "Item 2 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V2Prefab = config("2 - Sell", "Item 2 Prefab", "FineWood", "Prefab");
            V2Value = config("2 - Sell", "Item 2 Value", 1, "Value");
            V3Toggle = config("2 - Sell", "Item 3 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V3Prefab = config("2 - Sell", "Item 3 Prefab", "RoundLog", "Prefab");
            V3Value = config("2 - Sell", "Item 3 Value", 1, "Value");
            V4Toggle = config("2 - Sell", "Item 4 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V4Prefab = config("2 - Sell", "Item 4 Prefab", "Flint", "Prefab");
            V4Value = config("2 - Sell", "Item 4 Value", 2, "Value");
            V5Toggle = config("2 - Sell", "Item 5 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V5Prefab = config("2 - Sell", "Item 5 Prefab", "TrophyDeer", "Prefab");
            V5Value = config("2 - Sell", "Item 5 Value", 5, "Value");
            V6Toggle = config("2 - Sell", "Item 6 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V6Prefab = config("2 - Sell", "Item 6 Prefab", "TrophyBoar", "Prefab");
            V6Value = config("2 - Sell", "Item 6 Value", 5, "Value");
            V7Toggle = config("2 - Sell", "Item 7 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V7Prefab = config("2 - Sell", "Item 7 Prefab", "TrophyNeck", "Prefab");
            V7Value = config("2 - Sell", "Item 7 Value", 5, "Value");
            V8Toggle = config("2 - Sell", "Item 8 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V8Prefab = config("2 - Sell", "Item 8 Prefab", "TrophyGreydwarf", "Prefab");
            V8Value = config("2 - Sell", "Item 8 Value", 5, "Value");
            V9Toggle = config("2 - Sell", "Item 9 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V9Prefab = config("2 - Sell", "Item 9 Prefab", "TrophyEikthyr", "Prefab");
            V9Value = config("2 - Sell", "Item 9 Value", 25, "Value");
            V10Toggle = config("2 - Sell", "Item 10 Toggle", Toggle.On, "Toggles the entry on or off", true);
            V10Prefab = config("2 - Sell", "Item 10 Prefab", "TrophyTheElder", "Prefab");
            V10Value = config("2 - Sell", "Item 10 Value", 50, "Value");

            // Patching happens after all entries are bound, because the postfix dereferences the
            // static entry fields on every call.
            _harmony.PatchAll(Assembly.GetExecutingAssembly());
            // Sets up live reload of the config file.
            SetupWatcher();
        }

        
        /// <summary>
        /// Writes the current entry values back to the .cfg file when the plug-in object is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Config.Save();
        }

        // Held by the plug-in: a FileSystemWatcher that nothing references stops raising events once collected.
        private FileSystemWatcher? _watcher;

        /// <summary>
        /// The watcher filters on the exact config file name inside BepInEx's config folder and
        /// reacts to changes, creation and renames.
        /// </summary>
        private void SetupWatcher()
        {
            // The reference is stored in the _watcher field so the instance outlives this method.
            FileSystemWatcher watcher = new FileSystemWatcher(Paths.ConfigPath, ConfigFileName);
            _watcher = watcher;
            watcher.Changed += ReadConfigValues;
            watcher.Created += ReadConfigValues;
            watcher.Renamed += ReadConfigValues;
            // Subdirectories are watched as well. The filter still matches only files named like
            // the config file.
            watcher.IncludeSubdirectories = true;
            // BepInEx's synchronizing object marshals the events onto Unity's main thread, so
            // Config.Reload runs on that thread rather than on a thread-pool thread.
            watcher.SynchronizingObject = ThreadingHelper.SynchronizingObject;
            // Events are raised only once this is set, so all handlers are attached before it.
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Handles every watcher event the same way; the sender and event args are ignored.
        /// </summary>
        private void ReadConfigValues(object sender, FileSystemEventArgs e)
        {
            // A rename or a half-written save can raise an event while the file is missing.
            // Reloading then is skipped.
            if (!File.Exists(ConfigFileFullPath)) return;
            try
            {
                SimpleTraderLogger.LogDebug("ReadConfigValues called");
                // Reload re-reads the file into the bound entries. The postfix reads entry values
                // at call time, so new values apply the next time the trader list is built.
                Config.Reload();
            }
            catch
            {
                SimpleTraderLogger.LogError($"There was an issue loading your {ConfigFileName}");
                SimpleTraderLogger.LogError("Please check your config entries for spelling and format!");
            }
        }
        

        #region ConfigOptions

        /// <summary>
        /// Explicit values keep On as 1 and Off as 0. Code only compares against Toggle.On, so
        /// anything other than On behaves as off.
        /// </summary>
        public enum Toggle
        {
            On = 1,
            Off = 0
        }

        /// <summary>
        /// Field names matter here, because the in-game configuration manager finds these options
        /// by name in an entry's description tags.
        /// </summary>
        private class ConfigurationManagerAttributes
        {
            [UsedImplicitly] public int? Order;
            [UsedImplicitly] public bool? Browsable;
            [UsedImplicitly] public string? Category;
            [UsedImplicitly] public Action<ConfigEntryBase>? CustomDrawer;
        }
        /// <summary>
        /// The validator accepts any value and returns it from Clamp unchanged. Its only effect is
        /// the description text listing every key code.
        /// </summary>
        private class AcceptableShortcuts : AcceptableValueBase //In case, if somebody will want to process non keypress inputs
        {
            public AcceptableShortcuts() : base(typeof(KeyboardShortcut))
            {
            }

            public override object Clamp(object value) => value;
            public override bool IsValid(object value) => true;

            /// <summary>
            /// Produces the "# Acceptable values:" line written above an entry in the .cfg file.
            /// </summary>
            public override string ToDescriptionString() =>
                "# Acceptable values: " + string.Join(", ", KeyboardShortcut.AllKeyCodes);
        }

        #endregion



        
        /// <summary>
        /// Helper behind every entry in Awake. It appends a sync marker to the description and
        /// binds the entry through BepInEx. It then registers the entry with ConfigSync and marks
        /// whether ServerSync should push it from the server.
        /// </summary>
        ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedSetting = true)
        {
            // The acceptable values and tags of the original description are carried over; only
            // the text changes. For example "Price" becomes "Price [Synced with Server]".
            ConfigDescription extendedDescription =
                new(
                    description.Description +
                    (synchronizedSetting ? " [Synced with Server]" : " [Not Synced with Server]"),
                    description.AcceptableValues, description.Tags);
            
            // Bind creates the entry or returns the one already bound under this section and key,
            // reading any stored value from the file.
            ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);
            // The returned ConfigEntry is the same object ServerSync now tracks, so server-sent
            // values show up in its Value.
            SyncedConfigEntry<T> syncedConfigEntry = ConfigSync.AddConfigEntry(configEntry);
            syncedConfigEntry.SynchronizedConfig = synchronizedSetting;

            return configEntry;
        }

        /// <summary>
        /// Convenience overload that wraps a plain string in a ConfigDescription with no validator
        /// or tags.
        /// </summary>
        ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true) =>
            config(group, name, value, new ConfigDescription(description), synchronizedSetting);
        
        
        
        /// <summary>
        /// The patch targets Trader.GetAvailableItems. HarmonyBefore asks Harmony to run these
        /// patch methods ahead of patches registered under the listed ID on the same method, so
        /// that plug-in sees the list with these items already added.
        /// </summary>
        [HarmonyPatch(typeof(Trader), nameof(Trader.GetAvailableItems))]
        [HarmonyBefore(new[] { "Menthus.bepinex.plugins.BetterTrader" })]
        public static class SimpleTraderPatch
        {
            
            // Runs after the game builds its list. Harmony passes __result by ref, so items added
            // here appear in the returned list. Slots are appended in order one to ten after the
            // game's own items. Two slots naming the same prefab give two separate entries.
            private static void Postfix(ref List<Trader.TradeItem> __result)
            {
                
                // An Off slot is skipped entirely, including its key check.
                if (ItemOneToggle.Value == Toggle.On)
                {
                    // The OR short-circuits: with key "none" (any casing, e.g. "None"),
                    // ZoneSystem.instance is never touched. With any other key, the slot appears
                    // only while ZoneSystem reports that global key as set.
                    if (ItemOneKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemOneKey.Value))
                    {
                        // Trace with slot 1 defaults: Toggle On, key "none". This adds a TradeItem
                        // for QueenBee with stack 1 and price 500, and "none" stored as
                        // m_requiredGlobalKey.
                        __result.Add(CreateCustomItem(ItemOne.Value, ItemOneAmount.Value, ItemOnePrice.Value, ItemOneKey.Value));
                    }
                    
                    
                }

                // Slots two to ten repeat the slot-one pattern with their own fields. Editing one
                // block does not affect the others.
                if (ItemTwoToggle.Value == Toggle.On)
                {
                    if (ItemTwoKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemTwoKey.Value))
                    {
                        __result.Add(CreateCustomItem(ItemTwo.Value, ItemTwoAmount.Value, ItemTwoPrice.Value, ItemTwoKey.Value));
                    }
                }

                if (ItemThreeToggle.Value == Toggle.On)
                {
                    if (ItemThreeKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemThreeKey.Value))
                    {
                        __result.Add(CreateCustomItem(ItemThree.Value, ItemThreeAmount.Value, ItemThreePrice.Value, ItemThreeKey.Value));
                    }
                }

                if (ItemFourToggle.Value == Toggle.On)
                {
                    if (ItemFourKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemFourKey.Value))
                    {
                        __result.Add(CreateCustomItem(ItemFour.Value, ItemFourAmount.Value, ItemFourPrice.Value, ItemFourKey.Value));
                    }
                }

                if (ItemFiveToggle.Value == Toggle.On)
                {
                    if (ItemFiveKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemFiveKey.Value))
                    {
                        // Slot five defaults to Honey, stack 1, price 25.
                        __result.Add(CreateCustomItem(
                            ItemFive.Value, ItemFiveAmount.Value, ItemFivePrice.Value, ItemFiveKey.Value));
                    }
                }
                
                if (ItemSixToggle.Value == Toggle.On)
                {
                    if (ItemSixKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemSixKey.Value))
                    {
                        __result.Add(CreateCustomItem(
                            ItemSix.Value, ItemSixAmount.Value, ItemSixPrice.Value, ItemSixKey.Value));
                    }
                }
                
                if (ItemSevenToggle.Value == Toggle.On)
                {
                    if (ItemSevenKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemSevenKey.Value))
                    {
                        __result.Add(CreateCustomItem(
                            ItemSeven.Value, ItemSevenAmount.Value, ItemSevenPrice.Value, ItemSevenKey.Value));
                    }
                }
                
                if (ItemEightToggle.Value == Toggle.On)
                {
                    if (ItemEightKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemEightKey.Value))
                    {
                        __result.Add(CreateCustomItem(
                            ItemEight.Value, ItemEightAmount.Value, ItemEightPrice.Value, ItemEightKey.Value));
                    }
                }
                
                if (ItemNineToggle.Value == Toggle.On)
                {
                    if (ItemNineKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemNineKey.Value))
                    {
                        __result.Add(CreateCustomItem(
                            ItemNine.Value, ItemNineAmount.Value, ItemNinePrice.Value, ItemNineKey.Value));
                    }
                }
                
                
                // Slot ten, the last buy slot, defaults to Resin at price 5.
                if (ItemTenToggle.Value == Toggle.On)
                {
                    if (ItemTenKey.Value.ToLower() == "none" || ZoneSystem.instance.GetGlobalKey(ItemTenKey.Value))
                    {
                        __result.Add(CreateCustomItem(
                            ItemTen.Value, ItemTenAmount.Value, ItemTenPrice.Value, ItemTenKey.Value));
                    }
                }

                // Sell values are written after the buy list is built. They are re-applied on
                // every list request, so a value changed on disk or from the server takes effect
                // the next time this runs.
                SetItemValue(V1Toggle, V1Prefab, V1Value);
                SetItemValue(V2Toggle, V2Prefab, V2Value);
                SetItemValue(V3Toggle, V3Prefab, V3Value);
                SetItemValue(V4Toggle, V4Prefab, V4Value);
                SetItemValue(V5Toggle, V5Prefab, V5Value);
                SetItemValue(V6Toggle, V6Prefab, V6Value);
                SetItemValue(V7Toggle, V7Prefab, V7Value);
                SetItemValue(V8Toggle, V8Prefab, V8Value);
                SetItemValue(V9Toggle, V9Prefab, V9Value);
                SetItemValue(V10Toggle, V10Prefab, V10Value);
              
            }

            // The trader buys an item whose value is above 0, for that many coins each.
            private static void SetItemValue(ConfigEntry<Toggle> toggle, ConfigEntry<string> prefab, ConfigEntry<int> value)
            {
                // Only On slots write anything. Switching a slot Off later leaves whatever value
                // was last written on that prefab.
                if (toggle.Value == Toggle.On)
                {
                    // The name must match an item prefab in ObjectDB. The value goes into the
                    // prefab's shared item data, so the change persists after the postfix returns
                    // rather than applying to one trade.
                    ObjectDB.instance.GetItemPrefab(prefab.Value).GetComponent<ItemDrop>().m_itemData.m_shared.m_value = value.Value;
                }
            }

            // Builds one trade row from a buy slot. stackSize and price are copied unchanged into
            // m_stack and m_price, and the slot's key string into m_requiredGlobalKey.
            private static Trader.TradeItem CreateCustomItem(string itemName, int stackSize, int price, string key)
            {
                // The lookup uses the configured prefab name exactly as written; the name has to
                // match a prefab that ObjectDB holds.
                ItemDrop itemDrop = ObjectDB.instance.GetItemPrefab(itemName).GetComponent<ItemDrop>();
                return new Trader.TradeItem
                {
                    m_prefab = itemDrop,
                    m_stack = stackSize,
                    m_price = price,
                    m_requiredGlobalKey = key
                };

            }

            
        }
        
        
    }
}
