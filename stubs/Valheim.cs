// Stand-in for the game Valheim's own classes that SimpleTrader and its host call; the game is not rebuilt
// here. The trader Haldor's store lists the items whose required global key is empty or set.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();

        public class SharedData
        {
            // What the trader pays for one; he buys only what has a value above 0.
            public int m_value;
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance = null!;
    public List<GameObject> m_items = new();

    private void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(item => item.name == name)!;
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance = null!;
    private readonly HashSet<string> _globalKeys = new();

    private void Awake() => instance = this;

    public bool GetGlobalKey(string name) => _globalKeys.Contains(name);
    public void SetGlobalKey(string name) => _globalKeys.Add(name);
}

public class Trader : MonoBehaviour
{
    public List<TradeItem> m_items = new();

    // Not inlined into its callers, so that a Harmony patch on it takes effect everywhere.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<TradeItem> GetAvailableItems() => m_items.Where(item =>
        string.IsNullOrEmpty(item.m_requiredGlobalKey) || ZoneSystem.instance.GetGlobalKey(item.m_requiredGlobalKey)).ToList();

    public class TradeItem
    {
        public ItemDrop m_prefab = null!;
        public int m_stack;
        public int m_price;
        public string m_requiredGlobalKey = "";
    }
}
