using System.Collections.Generic;
using rds;
using UnityEngine;

[CreateAssetMenu(fileName = "DropAssetList", menuName = "Items/DropList")]
public class DropAssetList : ScriptableObject
{
    public List<ItemAsset> items;

    public RDSTable lootTable;

    /// <summary>
    /// Builds the loot table once from items, weighting each by its DropChance and passing its
    /// unique flag.
    /// </summary>
    void OnEnable()
    {
        if (lootTable == null && items != null)
        {
            lootTable = new RDSTable();
            for (int i = 0; i < items.Count; i++)
            {
                lootTable.AddEntry(new RDSItem(i, items[i]), items[i].DropChance, items[i].unique);
            }
        }
    }
}
