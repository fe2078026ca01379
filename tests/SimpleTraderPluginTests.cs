using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BepInEx;
using UnityEngine;
using Xunit;

namespace SimpleTrader.Tests
{
    // The game's side and the plug-in, loaded once as the example loads them, with a config folder of their own.
    public sealed class LoadedGame : IDisposable
    {
        public readonly Trader Trader;
        public readonly string ConfigFile;
        public readonly string Defaults;
        private readonly GameObject _manager;

        public LoadedGame()
        {
            // Set before LoadPlugin, because the plug-in's constructor fixes its .cfg path from
            // ConfigPath.
            Paths.ConfigPath = Directory.CreateTempSubdirectory("SimpleTrader").FullName;
            // The name is the plug-in's GUID plus .cfg, so it must match that GUID.
            ConfigFile = Path.Combine(Paths.ConfigPath, "cytelor.SimpleTrader.cfg");
            // With this key set, BeltStrength is in DefaultStore.
            Trader = Program.BuildGame("defeated_eikthyr");
            _manager = Program.LoadPlugin();
            // Bind saves the file at each entry, so right after loading it holds every default;
            // RestoreConfig writes this back.
            Defaults = File.ReadAllText(ConfigFile);
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_manager);
            Directory.Delete(Paths.ConfigPath, true);
        }
    }

    public class SimpleTraderPluginTests : IClassFixture<LoadedGame>
    {
        /// <summary>
        /// The trader's own two items come first, then the configured ones, each as prefab, stack
        /// and price.
        /// </summary>
        private const string DefaultStore = "FishingRod x1 350, BeltStrength x1 950, QueenBee x1 500, " +
            "SurtlingCore x1 125, CopperOre x1 100, TinOre x1 75, Honey x1 25, FineWood x1 20, RawMeat x1 5, " +
            "RoundLog x1 10, Wood x1 5, Resin x1 5";

        private readonly LoadedGame _game;

        public SimpleTraderPluginTests(LoadedGame game) => _game = game;

        private string OpenStore() => string.Join(", ",
            _game.Trader.GetAvailableItems().Select(item => $"{item.m_prefab.name} x{item.m_stack} {item.m_price}"));

        // Saves the .cfg with each line replaced at once, as an editor does, for the plug-in's watcher to reload.
        private void EditConfig(params (string line, string edited)[] edits)
        {
            string text = File.ReadAllText(_game.ConfigFile);
            foreach ((string line, string edited) in edits)
            {
                // Fails at once where the line is absent, rather than after WaitFor's 10 s.
                Assert.Contains(line, text);
                text = text.Replace(line, edited);
            }

            SaveConfig(text);
        }

        private void SaveConfig(string text)
        {
            File.WriteAllText(_game.ConfigFile + ".tmp", text);
            // The move replaces the file in one step, so a reload never reads it half written.
            File.Move(_game.ConfigFile + ".tmp", _game.ConfigFile, true);
        }

        private void RestoreConfig(Func<bool> restored)
        {
            SaveConfig(_game.Defaults);
            WaitFor(restored);
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(10), "the .cfg was not reloaded in time");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void Load_WritesTheConfigWithEachSectionAndItsDefaults()
        {
            string[] lines = File.ReadAllLines(_game.ConfigFile);
            foreach (string line in new[]
                     {
                         "[1 - General]", "Toggle 1 = On", "Item 1 = QueenBee", "Item 1 Price = 500", "Item 1 Amount = 1",
                         "Global Key 1 = none", "Item 10 = Resin", "[2 - Server Sync]", "Lock Configuration = On",
                         "[2 - Sell]", "Item 1 Toggle = On", "Item 1 Prefab = Honey", "Item 10 Value = 50"
                     })
                Assert.Contains(line, lines);
        }

        [Fact]
        public void Store_HoldsTheTradersItemsAndTheConfiguredOnes()
        {
            Assert.Equal(DefaultStore, OpenStore());
        }

        [Fact]
        public void Store_LeavesOutAnEntryThatIsOff_AndAKeyedEntryUntilItsKeyIsSet()
        {
            try
            {
                EditConfig(("Toggle 1 = On", "Toggle 1 = Off"), ("Global Key 3 = none", "Global Key 3 = defeated_bonemass"));
                WaitFor(() => !OpenStore().Contains("CopperOre"));
                Assert.DoesNotContain("QueenBee", OpenStore());

                ZoneSystem.instance.SetGlobalKey("defeated_bonemass");
                Assert.Contains("CopperOre x1 100", OpenStore());
            }
            finally
            {
                // All tests share one LoadedGame, so each edit is undone and awaited before the
                // next test.
                RestoreConfig(() => OpenStore() == DefaultStore);
            }
        }

        [Fact]
        public void EditedPrice_ShowsAtTheNextOpening_AndAPriceThatIsNoNumberIsLoggedAndLeftOut()
        {
            TextWriter console = Console.Out;
            StringWriter log = new();
            // Synchronized, since the reload may log from another thread while the test reads the
            // text.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                GC.Collect(); // the watcher must outlive a collection
                GC.WaitForPendingFinalizers();
                EditConfig(("Item 1 Price = 500", "Item 1 Price = 750"));
                WaitFor(() => OpenStore().Contains("QueenBee x1 750"));

                EditConfig(("Item 1 Price = 750", "Item 1 Price = lots"));
                WaitFor(() => log.ToString().Contains("There was an issue loading your cytelor.SimpleTrader.cfg"));
                // The value that failed to load leaves the last good price in place.
                Assert.Contains("QueenBee x1 750", OpenStore());
            }
            finally
            {
                Console.SetOut(console);
                RestoreConfig(() => OpenStore() == DefaultStore);
            }
        }

        [Fact]
        public void OpeningTheStore_SetsTheSellValues_AndAnEntryThatIsOffLeavesItsPrefabsValue()
        {
            OpenStore();
            // Read after OpenStore, which sets the configured values.
            Assert.Equal(5, ValueOf("Honey").m_value);
            Assert.Equal(50, ValueOf("TrophyTheElder").m_value);
            try
            {
                EditConfig(("Item 1 Toggle = On", "Item 1 Toggle = Off"));
                // Waits on the entry itself, because an entry that is off changes nothing the
                // store lists.
                WaitFor(() => SimpleTraderPlugin.V1Toggle.Value == SimpleTraderPlugin.Toggle.Off);
                // Zeroed by hand, so a value that stays 0 shows the entry set nothing.
                ValueOf("Honey").m_value = 0;
                OpenStore();
                Assert.Equal(0, ValueOf("Honey").m_value);
            }
            finally
            {
                RestoreConfig(() => SimpleTraderPlugin.V1Toggle.Value == SimpleTraderPlugin.Toggle.On);
            }
        }

        private static ItemDrop.ItemData.SharedData ValueOf(string prefab) =>
            ObjectDB.instance.GetItemPrefab(prefab).GetComponent<ItemDrop>().m_itemData.m_shared;
    }
}
