// The host's part: builds the game's side, loads SimpleTrader as BepInEx does and opens Haldor's store
// at each Enter. Arguments are the world's global keys.
using System;
using BepInEx;
using SimpleTrader;
using UnityEngine;

public static class Program
{
    // Each prefab that the plug-in's config defaults name, and the trader's own items.
    private static readonly string[] ItemPrefabs =
    {
        "QueenBee", "SurtlingCore", "CopperOre", "TinOre", "Honey", "FineWood", "RawMeat", "RoundLog", "Wood", "Resin",
        "Flint", "TrophyDeer", "TrophyBoar", "TrophyNeck", "TrophyGreydwarf", "TrophyEikthyr", "TrophyTheElder",
        "FishingRod", "BeltStrength"
    };

    public static Trader BuildGame(params string[] globalKeys)
    {
        // Adding ObjectDB runs its Awake, which sets ObjectDB.instance; the "buys" loop in Main
        // reads the items through that static rather than through this local.
        ObjectDB objectDB = new GameObject("_GameMain").AddComponent<ObjectDB>();
        foreach (string prefab in ItemPrefabs)
        {
            GameObject item = new(prefab);
            item.AddComponent<ItemDrop>();
            // Each prefab gets a fresh ItemDrop whose m_value is 0, and the "buys" list skips 0,
            // so an item shows there only once something sets a positive value on it.
            objectDB.m_items.Add(item);
        }

        // Trader.GetAvailableItems reads ZoneSystem.instance, which this component's Awake sets,
        // so the zone system must exist before the store is listed.
        ZoneSystem zoneSystem = new GameObject("_ZoneSystem").AddComponent<ZoneSystem>();
        foreach (string key in globalKeys) zoneSystem.SetGlobalKey(key);

        Trader trader = new GameObject("Haldor").AddComponent<Trader>();
        trader.m_items.Add(new Trader.TradeItem
            { m_prefab = objectDB.GetItemPrefab("FishingRod").GetComponent<ItemDrop>(), m_stack = 1, m_price = 350 });
        // The belt is gated on a global key: run with the argument defeated_eikthyr and the store
        // lists both items, run with none and only the fishing rod.
        trader.m_items.Add(new Trader.TradeItem
        {
            m_prefab = objectDB.GetItemPrefab("BeltStrength").GetComponent<ItemDrop>(), m_stack = 1, m_price = 950,
            m_requiredGlobalKey = "defeated_eikthyr"
        });
        return trader;
    }

    // As the BepInEx loader does: the plug-in's component on a GameObject of its own.
    public static GameObject LoadPlugin()
    {
        GameObject manager = new("BepInEx_Manager");
        // Main calls BuildGame first, so ObjectDB.instance and ZoneSystem.instance are already set
        // when this AddComponent sends the plug-in its Awake.
        manager.AddComponent<SimpleTraderPlugin>();
        return manager;
    }

    public static void Main(string[] args)
    {
        Trader trader = BuildGame(args);
        GameObject manager = LoadPlugin();
        // The plug-in's .cfg, named after its GUID, is written in this folder, which defaults to
        // BepInEx/config under the working directory.
        Console.WriteLine($"Config folder: {Paths.ConfigPath}");
        do
        {
            Console.WriteLine("Haldor sells:");
            // The list is built again on each pass rather than kept from the first.
            foreach (Trader.TradeItem item in trader.GetAvailableItems())
                Console.WriteLine($"  {item.m_prefab.name,-16} x{item.m_stack,-4} {item.m_price,5} coins  key: {item.m_requiredGlobalKey}");
            Console.WriteLine("Haldor buys:");
            foreach (GameObject prefab in ObjectDB.instance.m_items)
            {
                int value = prefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_value;
                if (value > 0) Console.WriteLine($"  {prefab.name,-16} {value,5} coins");
            }

            // ReadLine gives null at the end of input, which ends the loop just as "q" does.
            Console.WriteLine("Enter opens the store again, q quits.");
        } while (Console.ReadLine() is { } line && line.Trim() != "q");

        // Sends OnDestroy to each component of the manager, as the game does on quit.
        UnityEngine.Object.Destroy(manager);
    }
}
