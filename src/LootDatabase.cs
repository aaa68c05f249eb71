/*
 * Builds an item lookup on Awake: each Pickup prefab found under m_ItemPath is stored by its
 * m_itemIndex, together with a generated icon sprite. Callers should ask HasDataEntry before
 * GetDataEntry, because GetDataEntry indexes the dictionary directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootDatabase : Singleton<LootDatabase>
{
    public class DataEntry
    {
        public Pickup prefab;
        public Sprite weaponIcon;
    }

    [SerializeField]
    private string m_ItemPath = "Items";

    private Dictionary<int, DataEntry> m_Entries = new Dictionary<int, DataEntry>();

    public IEnumerable<DataEntry> Entries
    {
        get { return m_Entries.Values; }
    }

    protected override void Awake()
    {
        base.Awake();
        foreach (var prefab in PrefabLoader.LoadAllPrefabsOfType<Pickup>(m_ItemPath))
        {
            // The icons are blank placeholders named after their item
            var icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            icon.name = prefab.name;
            // A later prefab with the same item index replaces the earlier entry.
            m_Entries[prefab.m_itemIndex] = new DataEntry { prefab = prefab, weaponIcon = icon };
        }
    }

    public bool HasDataEntry(int itemIndex)
    {
        return m_Entries.ContainsKey(itemIndex);
    }

    public DataEntry GetDataEntry(int itemIndex)
    {
        // Throws KeyNotFoundException for an index that was never loaded.
        return m_Entries[itemIndex];
    }
}
